// Stand-in for the project server's client library (sign-in); written from ClassEditor's callers.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Assemble.Api.Auth
{
    /// <summary>
    /// A plain sign-in: a user is signed in when the site file lists the user name. No password
    /// is asked for and no address is contacted.
    /// </summary>
    public static class AssembleCredentials
    {
        private static readonly object _signedInLock = new object();
        /// <summary>
        /// The credentials of the signed-in users, by site, application and user name.
        /// </summary>
        private static readonly Dictionary<Tuple<Site, string, string>, UserCredential> _signedIn = new Dictionary<Tuple<Site, string, string>, UserCredential>();

        /// <summary>
        /// The authority of the site that the URI names; throws when there is no site file for
        /// its host.
        /// </summary>
        public static Task<Authority> GetAuthority(string uri)
        {
            return Task.FromResult(new Authority(Site.Get(new Uri(uri))));
        }

        /// <summary>
        /// A credential valid for one hour. Its Email is the user name when the site lists that
        /// user, else null. autoLogin changes nothing here, since nothing is ever asked of the user.
        /// </summary>
        public static UserCredential Authorize(Authority authority, string appName, string uri, string userName, bool autoLogin)
        {
            var isKnown = authority.Site.FindUser(userName) != null;
            var credential = new UserCredential(authority, isKnown ? userName : null, DateTime.UtcNow.AddHours(1));
            if (isKnown)
            {
                lock (_signedInLock)
                {
                    _signedIn[Key(authority, appName, userName)] = credential;
                }
            }
            return credential;
        }

        /// <summary>
        /// Forgets the user's credential for that site and application.
        /// </summary>
        public static void Logout(Authority authority, string appName, string uri, string userName)
        {
            lock (_signedInLock)
            {
                _signedIn.Remove(Key(authority, appName, userName));
            }
        }

        private static Tuple<Site, string, string> Key(Authority authority, string appName, string userName)
        {
            return Tuple.Create(authority.Site, appName, userName.ToLowerInvariant());
        }
    }
}
