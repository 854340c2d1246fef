// Stand-in for the project server's client library (data contract); written from ClassEditor's callers.
using System.Collections.Generic;

namespace Assemble.Public.Data.Projects
{
    public class Property
    {
        public string Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// "string" or "numeric".
        /// </summary>
        public string Type { get; set; }
        public Details.DetailsProperty.DetailsPropertySources Source { get; set; }
    }
}
