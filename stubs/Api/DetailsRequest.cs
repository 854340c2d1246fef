// Stand-in for the project server's client library (data contract); written from ClassEditor's callers.
using System.Collections.Generic;

namespace Assemble.Public.Data.Details
{
    public class DetailsRequest
    {
        public int[] VersionIds { get; set; }
        public int? GroupingId { get; set; }
        public List<string> SelectedRowIds { get; set; }
        public List<int> SelectedRowLevels { get; set; }
    }
}
