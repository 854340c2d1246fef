// Stand-in for the project server's client library (data contract); written from ClassEditor's callers.

namespace Assemble.Public.Data.Grid
{
    public class FederatedColumn
    {
        public string Id { get; set; }
        /// <summary>
        /// "string" or "numeric".
        /// </summary>
        public string Type { get; set; }
    }
}
