// Stand-in for the project server's client library (data contract); written from ClassEditor's callers.
using System.Collections.Generic;

namespace Assemble.Public.Data.Grid
{
    public class GridDataRequest
    {
        public List<int> VersionIds { get; set; }
        public int? GroupingId { get; set; }
        public RuleSet RuleSet { get; set; }
        public List<FederatedColumn> AdditionalColumns { get; set; }
        /// <summary>
        /// The deepest tree level to return: rows of levels 0..ExpandLevel come back.
        /// </summary>
        public int ExpandLevel { get; set; }
    }
}
