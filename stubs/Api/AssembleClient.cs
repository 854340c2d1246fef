// Stand-in for the project server's client library (the client); written from ClassEditor's callers.
using Assemble.Api.Auth;
using Assemble.Api.Services;
using System;

namespace Assemble.Api
{
    /// <summary>
    /// The signed-in user's access to one site's services.
    /// </summary>
    public class AssembleClient : IDisposable
    {
        public AssembleClient(UserCredential credential)
        {
            var site = credential.SiteUri != null ? Site.Get(credential.SiteUri) : credential.Authority.Site;
            Projects = new ProjectsService(site, credential.Email);
            Views = new ViewsService(site);
            Data = new DataService(site);
            ModelVersions = new ModelVersionsService(site);
        }

        public ProjectsService Projects { get; }
        public ViewsService Views { get; }
        public DataService Data { get; }
        public ModelVersionsService ModelVersions { get; }

        /// <summary>
        /// Nothing to release: the site stays in memory for later clients.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
