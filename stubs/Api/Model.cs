// Stand-in for the project server's client library (data contract); written from ClassEditor's callers.

namespace Assemble.Public.Data.Projects
{
    /// <summary>
    /// A model of a view, shown in its active version.
    /// </summary>
    public class Model
    {
        public int ActiveVersionId { get; set; }
    }
}
