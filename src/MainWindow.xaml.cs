/*
 * Hosts the viewer control inside the WPF window and keeps it and the tree grid in step with the
 * MainWindowVM data context. On load it creates the HoopsViewControl, puts it in the host and
 * hands it and the calculated-properties panel to the view model. Picks made in the viewer flow
 * back into the host's SelectedIds. Binding updates on the host's LoadViewParams and SelectedIds
 * load, clear or select in the viewer. Binding updates on the tree grid expand the ancestors of
 * the selected rows and scroll to them. Closing is refused while the view model is calculating.
 */
using Assemble.Desktop.ViewerControl;
using Assemble.Desktop.WpfControl.Models;
using ClassEditor.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ClassEditor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            var hoopsViewControl = new HoopsViewControl(DesignerProperties.GetIsInDesignMode(this)){
                BackColor = System.Drawing.Color.White,
                Dock = System.Windows.Forms.DockStyle.Fill,
                Location = new System.Drawing.Point(0, 0),
                Name = "hoopsViewControl1",
                TabIndex = 1,
            };
            // Subscribed before the control goes into the host, so picks made in the viewer reach
            // hoopsViewControl_ViewerSelectionChanged.
            hoopsViewControl.ViewerSelectionChanged += hoopsViewControl_ViewerSelectionChanged;

            windowsFormsHost.Child = hoopsViewControl;

            // The view model keeps references to the viewer and to the calculated-properties panel
            // created here.
            var viewModel = DataContext as MainWindowVM;
            viewModel.ViewerControl = hoopsViewControl;
            viewModel.StackPanelCalculatedProperties = stackPanelCalulatedProperties;
        }

        private void hoopsViewControl_ViewerSelectionChanged(object sender, EventArgs e)
        {
            var vc = windowsFormsHost.Child as HoopsViewControl;

            // Invoke runs the body on the UI thread and waits for it to finish, because
            // windowsFormsHost is a WPF element.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Selection changes that happen while the host lacks focus are ignored, so nothing
                // is copied to SelectedIds or reselected.
                if (!windowsFormsHost.IsFocused)
                {
                    return;
                }

                // A new HashSet is a different reference, so the SelectedIds dependency property
                // registers a change even when the ids are the same.
                windowsFormsHost.SelectedIds = new HashSet<string>(vc.PickSet);

                // An empty pick still clears SelectedIds above but skips reselecting in the
                // viewer.
                if (vc.PickSet.Count() == 0)
                {
                    return;
                }

                vc.SelectIDs(new HashSet<string>(vc.PickSet));
            });
        }

        /// <summary>
        /// Expands every ancestor of a row, but not the row itself, starting at the root so parents
        /// open before their children. For row C under B under A, the loop collects B and then A,
        /// the list is reversed to A, B, and the nodes are expanded in that order.
        /// </summary>
        private void ShowGridRow(TreeGridRow gr)
        {
            var gridRows = new List<TreeGridRow>();

            gr = gr.Parent;

            while (gr != null)
            {
                gridRows.Add(gr);
                gr = gr.Parent;
            }

            gridRows.Reverse();

            foreach (var gridRow in gridRows)
            {
                // GetNode maps the data row to the tree-grid node that is expanded.
                var tn = treeGrid.View.Nodes.GetNode(gridRow);

                treeGrid.ExpandNode(tn);
            }
        }

        /// <summary>
        /// Runs when a binding pushes a new value into the host; e.Property.Name tells which of its
        /// two dependency properties changed.
        /// </summary>
        private async void windowsFormsHost_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            var hoopsViewControl = windowsFormsHost.Child as HoopsViewControl;
            var vwc = e.TargetObject as ViewerWindowsFormHost;

            switch (e.Property.Name)
            {
                case "LoadViewParams":
                {
                    // A null LoadViewParams clears the viewer; the null-conditional covers a host
                    // that has no viewer child yet.
                    if (vwc.LoadViewParams ==null)
                    {
                        hoopsViewControl?.Clear();
                        break;
                    }
                    
                    await hoopsViewControl.LoadView(vwc.LoadViewParams.Client, vwc.LoadViewParams.FederatedView, vwc.LoadViewParams.ModelIds);
                    break;
                }
                case "SelectedIds":
                {
                    // Nothing happens if no set was bound or the host has no viewer yet.
                    if(vwc.SelectedIds == null || hoopsViewControl == null)
                    {
                        break;
                    }

                    hoopsViewControl.SelectIDs(vwc.SelectedIds);

                    break;
                }
            }
        }

        /// <summary>
        /// When a binding updates the grid, makes the selected rows visible and scrolls to the last
        /// one. With rows X and Y selected, the ancestors of both are expanded, SelectedItems is
        /// rebuilt as X, Y, and SelectedItem becomes Y.
        /// </summary>
        private void treeGrid_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            if ((treeGrid.SelectedItems?.Count() ?? 0) == 0)
            {
                return;
            }

            TreeGridRow tg = null;

            // The selection is copied so it can be cleared and re-added below without reading a
            // collection that is changing.
            var selectedItems = new List<object>(treeGrid.SelectedItems);

            foreach (var item in selectedItems)
            {
                var tgr = item as TreeGridRow;

                tg = tgr;

                ShowGridRow(tgr);
            }

            treeGrid.SelectedItems.Clear();
            selectedItems.ForEach(o => treeGrid.SelectedItems.Add(o));
            treeGrid.SelectedItem = tg;

            // Turns the selected item into its row index in the displayed grid, then scrolls that
            // row into view at column 0.
            int rowIndex = Syncfusion.UI.Xaml.TreeGrid.TreeGridIndexResolver.ResolveToRowIndex(treeGrid, treeGrid.SelectedItem);
            treeGrid.ScrollInView(new Syncfusion.UI.Xaml.ScrollAxis.RowColumnIndex(rowIndex, 0));
        }

        private void treeGrid_SelectionChanged(object sender, Syncfusion.UI.Xaml.Grid.GridSelectionChangedEventArgs e)
        {
            var vm = (DataContext as MainWindowVM);
            // The view model gets the grid's own selection collection, not a copy.
            vm.TreeGridSelectedItems = treeGrid.SelectedItems;
        }

        /// <summary>
        /// Hands the property rows the user selected in the property list to the view model.
        /// </summary>
        private void treeGridInstanceProperties_SelectionChanged(object sender, Syncfusion.UI.Xaml.Grid.GridSelectionChangedEventArgs e)
        {
            var vm = (DataContext as MainWindowVM);
            // OfType keeps only PropertyRow items, and ToList takes a snapshot of them.
            vm.InstancePropertiesSelectedItems = treeGridInstanceProperties.SelectedItems.OfType<Assemble.Desktop.WpfControl.PropertyRow>().ToList();
        }

        void MainWindow1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The window stays open while a calculation runs; the user has to wait for it or
            // cancel it first.
            if((DataContext as MainWindowVM).IsCalculating)
            {
                var messageBoxText = "ClassEditor is currently calculating! Please wait until calculation is finished or cancel it.";
                var caption = "Alert";
                var button = MessageBoxButton.OK;
                var result = MessageBox.Show(messageBoxText, caption, button);

                e.Cancel = true;
            }
        }
    }
}
