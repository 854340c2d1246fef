// Stand-in for the project server's client library (data contract); written from ClassEditor's callers.

namespace Assemble.Public.Data.Projects
{
    public class Project
    {
        public int Id { get; set; }
        public string ProjectName { get; set; }
        public bool IsArchived { get; set; }
    }
}
