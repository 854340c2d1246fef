/*
 * Whenever the selection of the property-values combo box changes, copies the selected items into
 * a fresh ObservableCollection and assigns it to the filter view model. The view model is the
 * DataContext of the root Grid.
 */
using ClassEditor.ViewModels;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace ClassEditor
{
    /// <summary>
    /// Interaction logic for UserControlFilter.xaml
    /// </summary>
    public partial class UserControlFilter : UserControl
    {
        public UserControlFilter()
        {
            InitializeComponent();
        }

        public UserControlFilterVM ViewModel { get => (Content as Grid).DataContext as UserControlFilterVM; }


        private void comboBoxAdvPropertyValues_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A new collection is built on each change, so the view model holds its own set rather
            // than the control's live SelectedItems.
            var selectedValues = new ObservableCollection<object>();

            foreach(var item in comboBoxAdvPropertyValues.SelectedItems)
            {
                selectedValues.Add(item);
            }

            ViewModel.SelectedValues = selectedValues;
        }
    }
}
