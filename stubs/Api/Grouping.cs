// Stand-in for the project server's client library (data contract); written from ClassEditor's callers.
using System.Collections.Generic;

namespace Assemble.Public.Data.Projects
{
    /// <summary>
    /// The property ids that group a view's elements, outermost first.
    /// </summary>
    public class Grouping
    {
        public int Id { get; set; }
        public List<string> Properties { get; set; } = new List<string>();
    }
}
