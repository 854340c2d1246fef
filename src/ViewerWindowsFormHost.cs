/*
 * Adds two bindable dependency properties to the Windows Forms host: the load parameters for the
 * viewer and the set of selected ids. Both default to null and have no change callback. MainWindow
 * reacts to their binding updates in windowsFormsHost_TargetUpdated by loading, clearing or
 * selecting in the hosted viewer.
 */
using Assemble.Desktop.Common.Models;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms.Integration;

namespace ClassEditor
{
    class ViewerWindowsFormHost : WindowsFormsHost
    {
        public static readonly DependencyProperty LoadViewParamsProperty =
            DependencyProperty.Register("LoadViewParams", typeof(LoadHoopsViewControlParams), typeof(ViewerWindowsFormHost), new FrameworkPropertyMetadata(null));

        public LoadHoopsViewControlParams LoadViewParams
        {
            get => (LoadHoopsViewControlParams)GetValue(LoadViewParamsProperty);
            set => SetValue(LoadViewParamsProperty, value);
        }

        public static readonly DependencyProperty SelectedIdsProperty =
            DependencyProperty.Register("SelectedIds", typeof(HashSet<string>), typeof(ViewerWindowsFormHost), new FrameworkPropertyMetadata(null));

        public HashSet<string> SelectedIds
        {
            get => (HashSet<string>)GetValue(SelectedIdsProperty);
            set => SetValue(SelectedIdsProperty, value);
        }
    }
}
