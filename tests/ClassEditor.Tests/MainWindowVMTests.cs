/*
 * Drives MainWindowVM through its AssembleM model. It runs the sign-in, project, view and load
 * steps in order, then checks the grid tree and its columns, the viewer selection produced by
 * selecting a grid group, and the property list of a selected element. GetColumns is private and
 * is reached by reflection, so renaming it or changing its signature breaks the first test only at
 * run time.
 */
using Assemble.Desktop.WpfControl.Models;
using ClassEditor.ViewModels;
using Syncfusion.UI.Xaml.TreeGrid;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;

namespace ClassEditor.Tests
{
    public class MainWindowVMTests
    {
        [Fact]
        public async Task OpenAssembleBuildsTheTreeAndItsColumns()
        {
            var vm = new MainWindowVM();
            var assemble = await TestSite.SignIn(vm.AssembleM);

            Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, (await assemble.GetProjects()).Select(p => p.ProjectName).OrderBy(n => n));
            assemble.SetProject((await assemble.GetProjects()).Single(p => p.Id == 1));
            await assemble.SetView((await assemble.GetViews()).Single(v => v.Name == "Main"));
            // The project is set before views are asked for, and the view before LoadView.
            // LoadView's ModelIds must equal the viewer ids keyed in HoopsViewerIdToRowDict.
            var loadParams = await assemble.LoadView();

            Assert.Equal(5, loadParams.ModelIds.Count);
            Assert.Equal(loadParams.ModelIds.OrderBy(i => i), assemble.HoopsViewerIdToRowDict.Keys.OrderBy(i => i));
            var levels = assemble.GetGrid().Cast<TreeGridNode>().ToList();
            Assert.Equal(2, levels.Count);
            // The top level holds two level groups. The Wall group under the first one holds e1
            // and e2, and each node's Parent links back one level.
            var wall = levels[0].Children.Cast<TreeGridNode>().Single(n => n.Row[0] == "Wall");
            Assert.Same(levels[0], wall.Parent);
            Assert.Equal(new[] { "e1", "e2" }, wall.Children.Select(r => r.RowId).OrderBy(r => r));
            Assert.All(wall.Children, r => Assert.Same(wall, r.Parent));

            var columns = await (Task<TreeGridColumns>)typeof(MainWindowVM).GetMethod("GetColumns", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, null);
            Assert.Equal(new[] { "Name", "Quantity", "Unit", "Material", "Width" }, columns.Select(c => c.HeaderText));
            var e1 = assemble.HoopsViewerIdToRowDict.Values.Single(r => r.RowId == "e1");
            // Column order must match Row order: the index of the Material header reads "Brick"
            // from e1's Row, and MappingName binds column 3 to Row[3].
            Assert.Equal("Brick", e1.Row[columns.ToList().FindIndex(c => c.HeaderText == "Material")]);
            Assert.Equal("Row[3]", columns[3].MappingName);
        }

        [Fact]
        public async Task SelectingAGroupSelectsEveryInstanceUnderIt()
        {
            var vm = new MainWindowVM();
            var assemble = await TestSite.OpenView(vm.AssembleM);
            var level2 = assemble.GetGrid()[1];

            // Assigning the selection updates ViewerSelectedIds at once. A group expands to every
            // instance under it, here e4 and e5 on the second level.
            vm.TreeGridSelectedItems = new ObservableCollection<object> { level2 };

            var expected = assemble.HoopsViewerIdToRowDict.Where(p => p.Value.RowId == "e4" || p.Value.RowId == "e5").Select(p => p.Key);
            Assert.Equal(expected.OrderBy(i => i), vm.ViewerSelectedIds.OrderBy(i => i));
        }

        [Fact]
        public async Task PropertiesShowsTheSelectedElement()
        {
            var vm = new MainWindowVM();
            var assemble = await TestSite.OpenView(vm.AssembleM);
            vm.TreeGridSelectedItems = new ObservableCollection<object> { assemble.HoopsViewerIdToRowDict.Values.Single(r => r.RowId == "e2") };

            // ShowProperties reads the selected row. Width comes back as the numeric text 4, and
            // Material is flagged non-numeric.
            vm.ShowProperties();

            var width = vm.InstanceProperties.Single(p => p.Id == "Width");
            Assert.Equal(("Width", "4", true), (width.Name, width.Value, width.IsNumeric));
            Assert.False(vm.InstanceProperties.Single(p => p.Id == "Material").IsNumeric);
        }
    }
}
