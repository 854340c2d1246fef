/*
 * Code-behind for the calculated-property editor. On construction it gives its view model, the
 * DataContext of the root Grid, the filters panel. When the grid unloads, it disposes the view
 * model and three of its controls.
 */
using ClassEditor.ViewModels;
using System.Windows.Controls;

namespace ClassEditor
{
    /// <summary>
    /// Interaction logic for UserControlCalcProp.xaml
    /// </summary>
    public partial class UserControlCalcProp : UserControl
    {
        public UserControlCalcProp()
        {
            InitializeComponent();

            // ViewModel reads the DataContext set in XAML, so this works only after
            // InitializeComponent has run.
            ViewModel.StackPanelFilters = stackPanelFilters;
        }

        public UserControlCalcPropVM ViewModel { get => (Content as Grid).DataContext as UserControlCalcPropVM; }

        private void Grid_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            ViewModel.Dispose();

            sfTextBoxExtCalcuation.Dispose();
            sfTextBoxExtCalculationResult.Dispose();
            ComboBoxAdvCalculatedProperty.Dispose();
        }
    }
}
