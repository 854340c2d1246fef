// Stand-in for the project server: a project of a site file; written from ClassEditor's callers.
using Assemble.Public.Data.Projects;
using System.Collections.Generic;

namespace Assemble
{
    public class SiteProject
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool Archived { get; set; }

        /// <summary>
        /// The project's views; their ProjectId is set from the project when the site is loaded.
        /// </summary>
        public List<FederatedView> Views { get; set; } = new List<FederatedView>();
    }
}
