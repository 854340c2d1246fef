// Stand-in for the project server's client library (data contract); written from ClassEditor's callers.

namespace Assemble.Public.Data.Details
{
    public class DetailsUpdateResult
    {
        public string Message { get; set; }
    }
}
