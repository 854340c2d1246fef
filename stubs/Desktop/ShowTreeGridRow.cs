// Stand-in for the maker's shared WPF control library (Assemble.Desktop.WpfControl.Models), written from ClassEditor's callers.
using Assemble.Desktop.Common.Models;
using Assemble.Desktop.ViewerControl;
using System.Collections.Generic;

namespace Assemble.Desktop.WpfControl.Models
{
    /// <summary>
    /// Marks the rows visible and shows their elements in the viewer.
    /// </summary>
    public class ShowTreeGridRow : DefaultTreeGridRowProcessor
    {
        public override void ProcessTreeGridRow(TreeGridRow row, HashSet<AssembleId> processed)
        {
            row.Visible = true;
            base.ProcessTreeGridRow(row, processed);
        }

        public override void SetVisibility(HoopsViewControl viewer, HashSet<string> viewerIds)
        {
            viewer?.ShowIDs(viewerIds);
        }
    }
}
