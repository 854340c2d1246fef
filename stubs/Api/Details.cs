// Stand-in for the project server's client library (data contract); written from ClassEditor's callers.
using System.Collections.Generic;

namespace Assemble.Public.Data.Details
{
    public class Details
    {
        public List<DetailsProperty> Properties { get; set; } = new List<DetailsProperty>();
    }
}
