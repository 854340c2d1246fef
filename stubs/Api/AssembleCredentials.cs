// Stand-in for the project server's client library (sign-in); written from ClassEditor's callers.
using System;
using System.Threading.Tasks;

namespace Assemble.Api.Auth
{
    /// <summary>
    /// A plain sign-in: a user is signed in when the site file lists the user name. No password
    /// is asked for and no address is contacted.
    /// </summary>
    public static class AssembleCredentials
    {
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
            return new UserCredential(authority, isKnown ? userName : null, DateTime.UtcNow.AddHours(1));
        }

        /// <summary>
        /// Nothing to forget: the stand-in keeps no sign-in beyond the credential it hands out.
        /// </summary>
        public static void Logout(Authority authority, string appName, string uri, string userName)
        {
        }
    }
}
