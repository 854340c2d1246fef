// Stand-in for the project server: a model version of a site file; written from ClassEditor's callers.
using Assemble.Public.Data.Projects;
using System.Collections.Generic;

namespace Assemble
{
    public class SiteModelVersion
    {
        public int Id { get; set; }
        public List<Property> Properties { get; set; } = new List<Property>();
        public List<SiteElement> Elements { get; set; } = new List<SiteElement>();
    }
}
