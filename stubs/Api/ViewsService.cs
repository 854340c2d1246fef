// Stand-in for the project server's client library (views service); written from ClassEditor's callers.
using Assemble.Public.Data.Projects;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Assemble.Api.Services
{
    public class ViewsService
    {
        private readonly Site _site;

        internal ViewsService(Site site)
        {
            _site = site;
        }

        /// <summary>
        /// The view with this id, from whichever project holds it; throws when none does.
        /// </summary>
        public Task<FederatedView> GetOneAsync(string id)
        {
            var viewId = int.Parse(id);
            var view = _site.Projects.SelectMany(p => p.Views).FirstOrDefault(v => v.Id == viewId);
            if (view == null)
            {
                throw new InvalidOperationException("The site has no view " + id + ".");
            }
            return Task.FromResult(Site.Copy(view));
        }
    }
}
