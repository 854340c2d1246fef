// Stand-in for the project server's client library (model versions service); written from ClassEditor's callers.
using Assemble.Public.Data.Projects;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Assemble.Api.Services
{
    public class ModelVersionsService
    {
        private readonly Site _site;

        internal ModelVersionsService(Site site)
        {
            _site = site;
        }

        /// <summary>
        /// Copies of the version's property definitions (callers rename some ids in place).
        /// </summary>
        public Task<IEnumerable<Property>> GetPropertiesAsync(int versionId)
        {
            IEnumerable<Property> properties = Site.Copy(_site.GetModelVersion(versionId).Properties);
            return Task.FromResult(properties);
        }
    }
}
