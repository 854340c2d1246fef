// Stand-in for the project server's client library (sign-in); written from ClassEditor's callers.
using System;

namespace Assemble.Api.Auth
{
    public class UserCredential
    {
        internal UserCredential(Authority authority, string email, DateTime expirationDateUtc)
        {
            Authority = authority;
            Email = email;
            ExpirationDateUtc = expirationDateUtc;
        }

        /// <summary>
        /// The signed-in user's e-mail; null when the site does not list the user.
        /// </summary>
        public string Email { get; }
        public DateTime ExpirationDateUtc { get; }

        /// <summary>
        /// Set by the caller to the URL it signed in to.
        /// </summary>
        public Uri SiteUri { get; set; }

        internal Authority Authority { get; }
    }
}
