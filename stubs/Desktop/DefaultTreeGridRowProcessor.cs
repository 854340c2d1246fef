// Stand-in for the maker's shared WPF control library (Assemble.Desktop.WpfControl.Models), written from ClassEditor's callers.
using Assemble.Desktop.Common.Models;
using Assemble.Desktop.ViewerControl;
using System.Collections.Generic;

namespace Assemble.Desktop.WpfControl.Models
{
    /// <summary>
    /// Collects the elements of the instance rows and changes nothing.
    /// </summary>
    public class DefaultTreeGridRowProcessor : ITreeGridRowProcessor
    {
        public bool IncludeTreeGridRowForProcessing(TreeGridRow row)
        {
            return row?.AssembleId != null;
        }

        public virtual void ProcessTreeGridRow(TreeGridRow row, HashSet<AssembleId> processed)
        {
            processed.Add(row.AssembleId);
        }

        public virtual void SetVisibility(HoopsViewControl viewer, HashSet<string> viewerIds)
        {
        }
    }
}
