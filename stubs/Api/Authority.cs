// Stand-in for the project server's client library (sign-in); written from ClassEditor's callers.

namespace Assemble.Api.Auth
{
    /// <summary>
    /// The sign-in authority of one site.
    /// </summary>
    public class Authority
    {
        internal Authority(Site site)
        {
            Site = site;
        }

        internal Site Site { get; }
    }
}
