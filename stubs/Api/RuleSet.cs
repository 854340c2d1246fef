// Stand-in for the project server's client library (data contract); written from ClassEditor's callers.
using System.Collections.Generic;

namespace Assemble.Public.Data.Grid
{
    public class RuleSet
    {
        public List<Projects.Rule> Rules { get; set; } = new List<Projects.Rule>();
    }
}
