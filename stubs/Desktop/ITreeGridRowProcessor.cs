// Stand-in for the maker's shared WPF control library (Assemble.Desktop.WpfControl.Models), written from ClassEditor's callers.
using Assemble.Desktop.Common.Models;
using Assemble.Desktop.ViewerControl;
using System.Collections.Generic;

namespace Assemble.Desktop.WpfControl.Models
{
    /// <summary>
    /// Does one thing to the instance rows under a tree selection and to their elements in the viewer.
    /// </summary>
    public interface ITreeGridRowProcessor
    {
        bool IncludeTreeGridRowForProcessing(TreeGridRow row);
        void ProcessTreeGridRow(TreeGridRow row, HashSet<AssembleId> processed);
        void SetVisibility(HoopsViewControl viewer, HashSet<string> viewerIds);
    }
}
