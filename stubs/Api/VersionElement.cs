// Stand-in for the project server's client library (data service helper); written from ClassEditor's callers.

namespace Assemble.Api.Services
{
    /// <summary>
    /// An element of a site file together with the id of the model version that holds it.
    /// </summary>
    internal class VersionElement
    {
        public VersionElement(int versionId, SiteElement element)
        {
            VersionId = versionId;
            Element = element;
        }

        public int VersionId { get; }
        public SiteElement Element { get; }
    }
}
