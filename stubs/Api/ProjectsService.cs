// Stand-in for the project server's client library (projects service); written from ClassEditor's callers.
using Assemble.Public.Data.Projects;
using Assemble.Public.Data.Users;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Assemble.Api.Services
{
    public class ProjectsService
    {
        private readonly Site _site;
        private readonly string _email;

        internal ProjectsService(Site site, string email)
        {
            _site = site;
            _email = email;
        }

        /// <summary>
        /// Every project of the site, archived ones included.
        /// </summary>
        public Task<IEnumerable<Project>> GetAllAsync()
        {
            IEnumerable<Project> projects = _site.Projects
                .Select(p => new Project { Id = p.Id, ProjectName = p.Name, IsArchived = p.Archived })
                .ToList();
            return Task.FromResult(projects);
        }

        public Task<IEnumerable<FederatedView>> GetAllViewsAsync(Project project)
        {
            IEnumerable<FederatedView> views = Site.Copy(_site.GetProject(project.Id).Views);
            return Task.FromResult(views);
        }

        /// <summary>
        /// The signed-in user's role in the project, or null when the user has none there.
        /// </summary>
        public Task<UserRole> GetUserRoleAsync(int projectId)
        {
            var user = _site.FindUser(_email);
            if (user == null || !user.Roles.TryGetValue(projectId, out var role))
            {
                return Task.FromResult<UserRole>(null);
            }
            return Task.FromResult(new UserRole { Role = role });
        }
    }
}
