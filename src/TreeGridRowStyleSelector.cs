/*
 * Chooses a row style for the tree grid. A row keeps the default style (null) when its data is a
 * TreeGridNode or a TreeGridRow marked Visible. Any other TreeGridRow gets the application
 * resource "rowStyleHidden".
 */
using Assemble.Desktop.WpfControl.Models;
using System.Windows;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.TreeGrid;

namespace ClassEditor
{
    class TreeGridRowStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            var tdr = item as TreeDataRow;

            if(tdr.RowData is TreeGridNode)
            {
                return null;
            }

            var tgr = tdr.RowData as TreeGridRow;

            if (tgr.Visible)
            {
                return null;
            }

            return Application.Current.Resources["rowStyleHidden"] as Style;
        }
    }
}
