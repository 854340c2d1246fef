// Stand-in for the project server: a user of a site file; written from ClassEditor's callers.
using System.Collections.Generic;

namespace Assemble
{
    public class SiteUser
    {
        public string Email { get; set; }

        /// <summary>
        /// Project id to the user's role in that project ("Administrator", "Contributor", "Viewer"...).
        /// </summary>
        public Dictionary<int, string> Roles { get; set; } = new Dictionary<int, string>();
    }
}
