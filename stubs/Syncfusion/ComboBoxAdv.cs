// Stand-in for the Syncfusion WPF ComboBoxAdv: a WPF ComboBox that can also hold several chosen items (AllowMultiSelect).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Syncfusion.Windows.Tools.Controls
{
    public class ComboBoxAdv : ComboBox
    {
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register(nameof(SelectedItems), typeof(IList), typeof(ComboBoxAdv), new FrameworkPropertyMetadata(null, OnSelectedItemsChanged));

        private bool _allowMultiSelect;
        private bool _clearingSelection;

        /// <summary>
        /// With multi-select, choosing an item adds it to SelectedItems or removes it if it is
        /// there already; the box shows the chosen items, comma separated, and cannot be typed in.
        /// </summary>
        public bool AllowMultiSelect
        {
            get => _allowMultiSelect;
            set
            {
                _allowMultiSelect = value;
                IsEditable = value;
                IsReadOnly = value;
                IsTextSearchEnabled = !value;
                ShowSelectedItems();
            }
        }

        /// <summary>
        /// The chosen items when AllowMultiSelect is on. The control replaces the list on each
        /// choice rather than changing it, and keeps any one-way binding.
        /// </summary>
        public IList SelectedItems
        {
            get => (IList)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        /// <summary>
        /// Holds nothing to release; it exists because callers call it.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// With multi-select, the chosen item is toggled in SelectedItems, SelectionChanged is
        /// raised once for it, and the combo box's own selection is cleared again, so the same
        /// item can be chosen later to remove it. The clearing raises no SelectionChanged.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (!_allowMultiSelect)
            {
                base.OnSelectionChanged(e);
                return;
            }

            if (_clearingSelection || SelectedItem == null)
            {
                e.Handled = true;
                base.OnSelectionChanged(e);
                return;
            }

            var items = SelectedItems == null ? new List<object>() : SelectedItems.Cast<object>().ToList();
            if (!items.Remove(SelectedItem))
            {
                items.Add(SelectedItem);
            }
            SetCurrentValue(SelectedItemsProperty, items);

            base.OnSelectionChanged(e);

            _clearingSelection = true;
            try
            {
                SelectedIndex = -1;
            }
            finally
            {
                _clearingSelection = false;
            }

            ShowSelectedItems();
        }

        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ComboBoxAdv)d).ShowSelectedItems();
        }

        private void ShowSelectedItems()
        {
            if (!_allowMultiSelect)
            {
                return;
            }

            var text = SelectedItems == null ? "" : string.Join(", ", SelectedItems.Cast<object>());
            SetCurrentValue(TextProperty, text);
        }
    }
}
