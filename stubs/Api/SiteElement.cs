// Stand-in for the project server: an element of a model version in a site file; written from ClassEditor's callers.
using System.Collections.Generic;

namespace Assemble
{
    public class SiteElement
    {
        public string Id { get; set; }

        /// <summary>
        /// Property id to value, numbers written in the invariant culture.
        /// </summary>
        public Dictionary<string, string> Values { get; set; } = new Dictionary<string, string>();
    }
}
