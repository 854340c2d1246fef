/*
 * Shared setup for the tests. SignIn points a model at the test site with a user name and logs in.
 * OpenView builds on it to select a project, pick its only view and load it.
 */
using Assemble.Desktop.Login.Models;
using System.Linq;
using System.Threading.Tasks;

namespace ClassEditor.Tests
{
    /// <summary>
    /// Signs in to the test site (sites/test.json) as the sign-in dialog does, and opens its view.
    /// </summary>
    static class TestSite
    {
        /// <summary>
        /// Pass an existing model, such as a view model's AssembleM, to drive that instance instead
        /// of a new one.
        /// </summary>
        internal static async Task<Models.Assemble> SignIn(Models.Assemble assemble = null, string user = "user@test")
        {
            assemble = assemble ?? new Models.Assemble();
            assemble.SetLoginParams(new LoginParams("https://test", user));
            await assemble.Login();
            return assemble;
        }

        internal static async Task<Models.Assemble> OpenView(Models.Assemble assemble = null, int projectId = 1)
        {
            assemble = await SignIn(assemble);
            assemble.SetProject((await assemble.GetProjects()).Single(p => p.Id == projectId));
            // Single throws unless the chosen project has exactly one view.
            await assemble.SetView((await assemble.GetViews()).Single());
            await assemble.LoadView();
            return assemble;
        }
    }
}
