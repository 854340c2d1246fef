// Stand-in for the maker's 3D viewer control (Assemble.Desktop.ViewerControl), a renderer that is not rebuilt:
// a plain Windows Forms list of the loaded, visible element ids that the user can pick from.
using Assemble.Api;
using Assemble.Public.Data.Projects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Assemble.Desktop.ViewerControl
{
    public class HoopsViewControl : UserControl
    {
        private readonly ListBox _listBox = new ListBox { Dock = DockStyle.Fill, SelectionMode = SelectionMode.MultiExtended, Sorted = true };
        private readonly HashSet<string> _loadedIds = new HashSet<string>();
        private readonly HashSet<string> _hiddenIds = new HashSet<string>();
        private bool _selectingIds;

        public HoopsViewControl(bool designMode)
        {
            Controls.Add(_listBox);
            _listBox.SelectedIndexChanged += (sender, e) =>
            {
                if (!_selectingIds)
                {
                    ViewerSelectionChanged?.Invoke(this, EventArgs.Empty);
                }
            };
        }

        /// <summary>
        /// Raised when the user picks elements, not when SelectIDs sets them.
        /// </summary>
        public event EventHandler ViewerSelectionChanged;

        public IEnumerable<string> PickSet => _listBox.SelectedItems.Cast<string>().ToList();

        public Task LoadView(AssembleClient client, FederatedView view, HashSet<string> modelIds)
        {
            _loadedIds.Clear();
            _loadedIds.UnionWith(modelIds);
            _hiddenIds.Clear();
            Refill();
            return Task.CompletedTask;
        }

        public void Clear()
        {
            _loadedIds.Clear();
            _hiddenIds.Clear();
            Refill();
        }

        public void SelectIDs(HashSet<string> ids)
        {
            _selectingIds = true;
            try
            {
                _listBox.ClearSelected();
                foreach (var id in ids.Where(i => _listBox.Items.Contains(i)))
                {
                    _listBox.SelectedItems.Add(id);
                }
            }
            finally
            {
                _selectingIds = false;
            }
        }

        public void ShowIDs(HashSet<string> ids)
        {
            _hiddenIds.ExceptWith(ids);
            Refill();
        }

        public void HideIDs(HashSet<string> ids)
        {
            _hiddenIds.UnionWith(ids);
            Refill();
        }

        /// <summary>
        /// Lists the loaded ids that are not hidden, keeping the picked ones picked.
        /// </summary>
        private void Refill()
        {
            var picked = new HashSet<string>(PickSet);
            _selectingIds = true;
            try
            {
                _listBox.Items.Clear();
                _listBox.Items.AddRange(_loadedIds.Except(_hiddenIds).ToArray<object>());
            }
            finally
            {
                _selectingIds = false;
            }
            SelectIDs(picked);
        }
    }
}
