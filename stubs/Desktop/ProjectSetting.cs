// Stand-in for the maker's shared sign-in library (Assemble.Desktop.Login.Models), written from ClassEditor's callers.
namespace Assemble.Desktop.Login.Models
{
    /// <summary>
    /// The login, project and view a settings file opens again.
    /// </summary>
    public class ProjectSetting
    {
        public LoginParams LoginParams { get; set; }
        public int ProjectID { get; set; }
        public string ProjectName { get; set; }
        public int ViewID { get; set; }
        public string ViewName { get; set; }
    }
}
