// Stand-in for the project server's client library (data contract); written from ClassEditor's callers.

namespace Assemble.Public.Data.Users
{
    public class UserRole
    {
        /// <summary>
        /// "Administrator", "Contributor", "Viewer"...
        /// </summary>
        public string Role { get; set; }
    }
}
