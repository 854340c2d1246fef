// Stand-in for the maker's shared desktop library (Assemble.Desktop.Common.Models), written from ClassEditor's callers.
using Assemble.Api;
using Assemble.Public.Data.Projects;
using System.Collections.Generic;

namespace Assemble.Desktop.Common.Models
{
    /// <summary>
    /// What the viewer needs to load a view: the client, the view and the viewer ids of its elements.
    /// </summary>
    public class LoadHoopsViewControlParams
    {
        public LoadHoopsViewControlParams(AssembleClient client, FederatedView view, HashSet<string> modelIds)
        {
            Client = client;
            FederatedView = view;
            ModelIds = modelIds;
        }

        public AssembleClient Client { get; }
        public FederatedView FederatedView { get; }
        public HashSet<string> ModelIds { get; }
    }
}
