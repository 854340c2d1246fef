// Stand-in for the project server's client library (data contract); written from ClassEditor's callers.
using System.Collections.Generic;

namespace Assemble.Public.Data.Details
{
    public class DetailsUpdateRequest
    {
        public List<string> SelectedRowIds { get; set; }
        public List<int> SelectedRowLevels { get; set; }
        public HashSet<int> VersionIds { get; set; }
        public Grid.RuleSet VisibilityRuleSet { get; set; }
        /// <summary>
        /// Property id to new value.
        /// </summary>
        public Dictionary<string, string> Updates { get; set; }
        public int? GroupingId { get; set; }
    }
}
