// Stand-in for the project server: one site file (sites/<host>.json beside this assembly) held in memory; written from ClassEditor's callers.
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Assemble
{
    /// <summary>
    /// The content of one site file: its users, its projects (with their views) and its model
    /// versions (with their property definitions and elements). Each site is read from disk once
    /// per process and then kept in memory, so a change made through one client is seen by every
    /// later read through any client.
    /// </summary>
    public class Site
    {
        private static readonly object _sitesLock = new object();
        private static readonly Dictionary<string, Site> _sites = new Dictionary<string, Site>(StringComparer.OrdinalIgnoreCase);

        public List<SiteUser> Users { get; set; } = new List<SiteUser>();
        public List<SiteProject> Projects { get; set; } = new List<SiteProject>();
        public List<SiteModelVersion> ModelVersions { get; set; } = new List<SiteModelVersion>();

        /// <summary>
        /// Taken around every read and change of the elements' values.
        /// </summary>
        internal object SyncRoot { get; } = new object();

        /// <summary>
        /// The site of the URI's host: sites/&lt;host&gt;.json in the folder of this assembly.
        /// Throws FileNotFoundException when there is no such file.
        /// </summary>
        public static Site Get(Uri siteUri)
        {
            var host = siteUri.Host;
            lock (_sitesLock)
            {
                if (_sites.TryGetValue(host, out var site))
                {
                    return site;
                }
                var folder = Path.Combine(Path.GetDirectoryName(typeof(Site).Assembly.Location), "sites");
                var path = Path.Combine(folder, host + ".json");
                if (!File.Exists(path))
                {
                    throw new FileNotFoundException("There is no site for host " + host + ".", path);
                }
                site = JsonConvert.DeserializeObject<Site>(File.ReadAllText(path));
                // The views sit inside their project in the file, so they take its id from there.
                foreach (var project in site.Projects)
                {
                    foreach (var view in project.Views)
                    {
                        view.ProjectId = project.Id;
                    }
                }
                _sites[host] = site;
                return site;
            }
        }

        /// <summary>
        /// The user with this e-mail (compared case-insensitively), or null.
        /// </summary>
        internal SiteUser FindUser(string email)
        {
            return Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The project with this id; throws when the site has none.
        /// </summary>
        internal SiteProject GetProject(int projectId)
        {
            var project = Projects.FirstOrDefault(p => p.Id == projectId);
            if (project == null)
            {
                throw new InvalidOperationException("The site has no project " + projectId + ".");
            }
            return project;
        }

        /// <summary>
        /// The model version with this id; throws when the site has none.
        /// </summary>
        internal SiteModelVersion GetModelVersion(int versionId)
        {
            var version = ModelVersions.FirstOrDefault(v => v.Id == versionId);
            if (version == null)
            {
                throw new InvalidOperationException("The site has no model version " + versionId + ".");
            }
            return version;
        }

        /// <summary>
        /// A separate copy of a site object, so that callers never change the site's own.
        /// </summary>
        internal static T Copy<T>(T value)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));
        }
    }
}
