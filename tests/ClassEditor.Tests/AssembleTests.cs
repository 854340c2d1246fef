/*
 * Exercises the Assemble model against the test site. Each test signs in or opens a view through
 * TestSite, then checks one of these: grid contents, element selection by property rows or by a
 * rule, distinct property values, cleansing of row keys, publish authorization per project, or the
 * failure for an unknown user. Selections return viewer ids. The Select helper maps them back
 * through HoopsViewerIdToRowDict to sorted row ids, so results compare regardless of order.
 */
using Assemble.Desktop.Common;
using Assemble.Desktop.WpfControl;
using Assemble.Desktop.WpfControl.Models;
using ClassEditor.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace ClassEditor.Tests
{
    public class AssembleTests
    {
        /// <summary>
        /// Opens the default view, runs the given selection and turns each AssembleId into a RowId
        /// through its HoopViewerId. Sorting makes the assertion order-free. An id missing from the
        /// dictionary throws KeyNotFoundException from the indexer.
        /// </summary>
        private static async Task<string[]> Select(Func<Models.Assemble, Task<HashSet<Assemble.Desktop.Common.Models.AssembleId>>> select)
        {
            var assemble = await TestSite.OpenView();
            var ids = await select(assemble);
            return ids.Select(id => assemble.HoopsViewerIdToRowDict[id.HoopViewerId].RowId).OrderBy(r => r).ToArray();
        }

        [Fact]
        public async Task AViewWithoutGroupingShowsItemsWithTheirInstances()
        {
            // The view of project 3 is expected to have no grouping. The top nodes are items named
            // in column 0, and Wall's children are its instances e1, e2 and e4.
            var assemble = await TestSite.OpenView(projectId: 3);

            var items = assemble.GetGrid().Cast<TreeGridNode>().ToList();
            Assert.Equal(new[] { "Column", "Slab", "Wall" }, items.Select(i => i.Row[0]));
            Assert.Equal(new[] { "e1", "e2", "e4" }, items[2].Children.Select(r => r.RowId));
            Assert.Equal(new[] { "e1", "e2", "e3", "e4", "e5" }, assemble.HoopsViewerIdToRowDict.Values.Select(r => r.RowId).OrderBy(r => r));
        }

        [Fact]
        public async Task SelectByPropertiesMatchesEveryRow()
        {
            // Every row must match, so only the element that is both Brick and on level L1 is
            // selected.
            var rows = new[] { new PropertyRow("Material", "Material", "Brick", false), new PropertyRow("Level", "Level", "L1", false) };

            Assert.Equal(new[] { "e1" }, await Select(a => a.SelectByProperties(rows)));
        }

        [Fact]
        public async Task ShowItemsInFilterSelectsElementsMatchingEveryFilter()
        {
            // Filters combine as AND across properties and OR within one filter's values: (L1 or
            // L2) and (Concrete or Steel) gives e2, e3 and e5.
            var rule = CalculatedProperty.GetRule(new List<Filter>
            {
                new Filter("Level", new List<string> { "L1", "L2" }),
                new Filter("Material", new List<string> { "Concrete", "Steel" }),
            });

            Assert.Equal(new[] { "e2", "e3", "e5" }, await Select(a => a.SelectByRule(rule)));
        }

        [Fact]
        public async Task PropertyValuesAreDistinct()
        {
            var assemble = await TestSite.OpenView();

            // Group and item rows whose elements differ carry "".
            Assert.Equal(new[] { "", "Brick", "Concrete", "Steel" }, (await assemble.GetPropertyValues("Material")).OrderBy(v => v));
        }

        [Fact]
        public void CleanseRowDataRenamesKeysAndRejectsUnexpectedOnes()
        {
            // The suffix after ':' is dropped and the digit before _AssembleProperty is removed. A
            // key holding '.' is rejected with a plain Exception, which Assert.Throws must match
            // exactly, not a subclass.
            var row = Models.Assemble.CleanseRowData(new Dictionary<string, string> { { "Width:abc", "2" }, { "ActivityID3_AssembleProperty", "A" } });

            Assert.Equal(new Dictionary<string, string> { { "Width", "2" }, { "ActivityID_AssembleProperty", "A" } }, row);
            Assert.Throws<Exception>(() => Models.Assemble.CleanseRowData(new Dictionary<string, string> { { "Width.x", "2" } }));
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(2, true)]
        [InlineData(3, false)]
        public async Task OnlyAdministratorsAndContributorsPublish(int projectId, bool authorized)
        {
            // Projects 1 and 2 grant a publishing role on the test site; project 3 does not.
            var assemble = await TestSite.SignIn();
            assemble.SetProject((await assemble.GetProjects()).Single(p => p.Id == projectId));

            Assert.Equal(authorized, await assemble.IsUserAuthorizedToPublish());
        }

        [Fact]
        public async Task TheRoleIsAskedAgainInAnotherProject()
        {
            var assemble = await TestSite.SignIn();
            var projects = await assemble.GetProjects();
            assemble.SetProject(projects.Single(p => p.Id == 1));
            Assert.True(await assemble.IsUserAuthorizedToPublish());

            // The answer must follow the current project; repeating project 1's answer here would
            // give true.
            assemble.SetProject(projects.Single(p => p.Id == 3));
            Assert.False(await assemble.IsUserAuthorizedToPublish());
        }

        [Fact]
        public async Task ProjectsOfAnUnknownUserFailAsDesktopException()
        {
            var assemble = await TestSite.SignIn(user: "nobody@test");

            // An unknown user leaves Client null, and GetProjects then fails as
            // AssembleDesktopException rather than as a null reference.
            Assert.Null(assemble.Client);
            await Assert.ThrowsAsync<AssembleDesktopException>(() => assemble.GetProjects());
        }
    }
}
