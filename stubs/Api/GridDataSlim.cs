// Stand-in for the project server's client library (data contract); written from ClassEditor's callers.
using System.Collections.Generic;

namespace Assemble.Public.Data.Grid
{
    public class GridDataSlim
    {
        /// <summary>
        /// One dictionary per row, in depth-first order; null when no element matches.
        /// </summary>
        public List<Dictionary<string, string>> Rows { get; set; }
    }
}
