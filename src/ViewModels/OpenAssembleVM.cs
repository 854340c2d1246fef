/*
 * View model for a dialog that connects to a server and picks a project and view. It keeps a URL
 * and email address, checks them through INotifyDataErrorInfo, logs in through the Assemble model,
 * then lists non-archived projects and the chosen project's views. Load must run first: it stores
 * the window that the project and view setters use to open their drop-downs. It then fills the
 * login list from the cache and, if a saved project setting has valid login params, logs in and
 * preselects that setting's project and view. Changing the URL or email clears every loaded
 * project and view.
 */
using Assemble.Api;
using Assemble.Desktop.Common.Models;
using Assemble.Desktop.Login.Models;
using Assemble.Public.Data.Projects;
using NLog;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace ClassEditor.ViewModels
{
    /// <summary>
    /// Bound controls read their validation messages from _errors through GetErrors and
    /// ErrorsChanged, and commands built in the constructor receive this instance.
    /// </summary>
    internal class OpenAssembleVM : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Null until a login succeeds or after ClearProjectsAndViews, and otherwise a lazy query
        /// of non-archived projects sorted by name, re-evaluated on each enumeration.
        /// </summary>
        private IEnumerable<Project> _assembleProjects;
        private Project _assembleProject;

        private IEnumerable<FederatedView> _assembleViews;
        /// <summary>
        /// Starts as Cancel, so a dialog closed without another value being assigned reports
        /// Cancel.
        /// </summary>
        public System.Windows.Forms.DialogResult DialogResult { get; internal set; } = System.Windows.Forms.DialogResult.Cancel;

        /// <summary>
        /// Starts at the example value, and CanConnect refuses to connect while _URL still equals
        /// SomeSiteAssembleSystemsExp.
        /// </summary>
        private string _URL = SomeSiteAssembleSystemsExp;
        private string _emailAddress = EmailAddressExp;        

        public LoginParams _selectedLoginParams;

        public static string SomeSiteAssembleSystemsExp { get; } = "https://somesite.tryassemble.com";
        public static string EmailAddressExp { get; } = "someone@domain.com";

        /// <summary>
        /// Keyed by property name, with at most one message per key because AddError replaces the
        /// list.
        /// </summary>
        private Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();
        /// <summary>
        /// Assigned only in Load, and the AssembleProjects and AssembleViews setters dereference
        /// it.
        /// </summary>
        private OpenAssembleWindow _mw;

        public OpenAssembleVM()
        {
            this.ConnectCommand = new Commands.ConnectAssembleCommand(this);
            this.CancelCommand = new Commands.CancelAssembleCommand(this);
            this.OpenCommand = new Commands.OpenAssembleCommand(this);
            this.LogoutCommand = new Commands.LogoutAssembleCommand(this);
        }

        public ICommand ConnectCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public ICommand OpenCommand { get; private set; }
        public ICommand LogoutCommand { get; private set; }

        public List<LoginParams> LoginParamsList { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Runs two independent stages, each with its own catch, so a failure reading the cache
        /// does not stop the saved project setting from loading.
        /// </summary>
        internal async System.Threading.Tasks.Task Load(OpenAssembleWindow mw)
        {
            this._mw = mw;

            try
            {                
                // load from state repo
                LoginParamsList = LoginParamsCache.GetLoginParams();
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(LoginParamsList)));

                // select first item
                if (LoginParamsList.Count > 0)
                {
                    // Writes the field directly, which skips the EmailAddress setter's clearing
                    // and validation.
                    _emailAddress = LoginParamsList[0].UserName;
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(EmailAddress)));

                    mw.ComboBoxAdvURL.SelectedIndex = 0;
                    mw.ComboBoxAdvURL.Focus();

                    mw.buttonAdvConnect.Focus();
                }

            }
            catch (Exception ex)
            {
                // Only logged, so the dialog still opens with an empty or partial list.
                _logger.Error(ex); // only log this error
            }

            try
            {
                // load project setting, overrides combobox selection
                if (ProjectSetting != null && (ProjectSetting?.LoginParams?.IsValid() ?? false))
                {
                    Mouse.OverrideCursor = Cursors.Wait;

                    // Fields are set directly so that the setters do not clear projects and views
                    // or validate input that came from a saved setting.
                    _URL = ProjectSetting.LoginParams?.URI;
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(URL)));

                    // Pushes the combo box's current Text to its binding source at once, instead
                    // of waiting for the control's normal update trigger.
                    mw.ComboBoxAdvURL.GetBindingExpression(Syncfusion.Windows.Tools.Controls.ComboBoxAdv.TextProperty).UpdateSource();

                    _emailAddress = ProjectSetting.LoginParams?.UserName;
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(EmailAddress)));

                    this.Assemble.SetLoginParams(ProjectSetting.LoginParams);
                    // Login runs on the thread pool while this thread blocks until it finishes.
                    System.Threading.Tasks.Task.Run(() => this.Assemble.Login(false)).Wait();

                    // A null Client leaves projects and views unloaded and shows no message.
                    if (this.Assemble.Client != null)
                    {                        
                        {
                            _assembleProjects = await this.Assemble.GetProjects();

                            // verify that we came up with at least one project
                            if (_assembleProjects == null)
                                throw new ClassEditorException("No projects returned during load.");

                            _assembleProjects = _assembleProjects.Where(p => !p.IsArchived).OrderBy(p => p.ProjectName);
                            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AssembleProjects)));

                            // SingleOrDefault throws if two projects share the Id, and the catch
                            // below then shows that error.
                            _assembleProject = _assembleProjects.SingleOrDefault(p => p.Id == ProjectSetting.ProjectID);
                            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AssembleProject)));

                            if (_assembleProject == null)
                                throw new ClassEditorException($"Project Name:{ProjectSetting.ProjectName} Id:{ProjectSetting.ProjectID} not found. Has it been archived or deleted?");
                            // Must come before GetViews, which takes no project argument.
                            this.Assemble.SetProject(_assembleProject);
                        }

                        {
                            _assembleViews = await this.Assemble.GetViews();

                            if (_assembleViews == null)
                                throw new ClassEditorException("No views returned during load.");

                            _assembleViews = _assembleViews.OrderBy(v => v.Name);
                            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AssembleViews)));

                            // AssembleView is an auto property that raises no event, so the
                            // notification is raised by hand below.
                            AssembleView = _assembleViews.SingleOrDefault(v => v.Id == ProjectSetting.ViewID);
                            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AssembleView)));

                            if (AssembleView == null)
                                throw new ClassEditorException($"View Name:{ProjectSetting.ViewName} Id:{ProjectSetting.ViewID} not found. Has it been deleted?");
                        }
                    }

                    // Makes WPF call CanExecute again, so command buttons reflect the state that
                    // was just loaded.
                    CommandManager.InvalidateRequerySuggested();
                }
            }
            catch(Exception ex)
            {
                // Whatever loaded before the failure stays in place, for example a project list
                // with no view selected.
                MessageBox.Show(ClassEditorException.GetMessage(ex), "Error occured", MessageBoxButton.OK, MessageBoxImage.Hand);

                _logger.Error(ex);
            }
            finally
            {                
                // Also runs when this stage never set the wait cursor.
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Null means the property has no errors.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            if (this._errors.ContainsKey(propertyName))
                return this._errors[propertyName];
            return null;
        }

        public bool HasErrors => this._errors.Count > 0;        
        public bool IsValid => !HasErrors;

        /// <summary>
        /// Replaces any earlier message for the property instead of adding to it.
        /// </summary>
        public void AddError(string propertyName, string error)
        {
            _errors[propertyName] = new List<string>() { error };
            NotifyErrorsChanged(propertyName);
        }

        /// <summary>
        /// Raises ErrorsChanged even when the property had no entry.
        /// </summary>
        public void RemoveError(string propertyName)
        {
            if (_errors.ContainsKey(propertyName))
                _errors.Remove(propertyName);
            NotifyErrorsChanged(propertyName);
        }

        public void NotifyErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        public string URL
        {
            get { return _URL; }
            set
            {
                // On a real change, loaded data is cleared and the new value validated, and the
                // value is stored even when it fails validation.
                if (_URL != value)
                {
                    // clear projects and views because we must change URLs.
                    ClearProjectsAndViews();

                    ValidateURL(value);

                    _URL = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(URL)));
                }
            }
        }

        /// <summary>
        /// Fields are written directly, bypassing the AssembleProjects and AssembleViews setters,
        /// so no drop-down is opened and _mw is not used.
        /// </summary>
        private void ClearProjectsAndViews()
        {
            _assembleProjects = null;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AssembleProjects)));
            _assembleProject = null;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AssembleProject)));
            _assembleViews = null;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AssembleViews)));
            AssembleView = null;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AssembleView)));
        }

        private Task ValidateURL(string value)
        {
            // If the protocol is not https, then certificate mismatch errors may occur on callback.
            // This is due to the https default ports for Assemble Aho and UI not being 443.
            if (!value.StartsWith("https://", StringComparison.CurrentCultureIgnoreCase))
                AddError(nameof(URL), "Use https protocol.");
            else
                RemoveError(nameof(URL));

            return Task.CompletedTask;
        }

        /// <summary>
        /// Load, LoginToAssemble, LogoutFromAssemble and the AssembleProject setter all call into
        /// this.
        /// </summary>
        internal Models.Assemble Assemble { get; set; }

        public string EmailAddress
        {
            get { return _emailAddress; }
            set
            {
                if (_emailAddress != value)
                {
                    // clear projects and views because the email address changed.
                    ClearProjectsAndViews();

                    ValidateEmailAddress(value);

                    _emailAddress = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EmailAddress)));
                }
            }
        }

        public IEnumerable<Project> AssembleProjects
        {
            get { return _assembleProjects; }
            set
            {
                _assembleProjects = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AssembleProjects)));

                // Opens the drop-down on every assignment, including null.
                _mw.ComboBoxAdvProjects.IsDropDownOpen = true;
            }
        }

        public Project AssembleProject
        {
            get { return _assembleProject; }
            set
            {
                // Null is stored with no further action, while a project is passed to the model
                // and its views are loaded.
                _assembleProject = value;

                if (_assembleProject == null)
                    return;

                this.Assemble.SetProject(_assembleProject);

                LoadViews();
            }
        }

        private async Task LoadViews()
        {
            try
            {

                Mouse.OverrideCursor = Cursors.Wait;

                // If GetViews returns null, OrderBy throws ArgumentNullException, which the catch
                // shows and logs.
                var views = await this.Assemble.GetViews();
                AssembleViews = views.OrderBy(v => v.Name);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ClassEditorException.GetMessage(ex), "Error occured", MessageBoxButton.OK, MessageBoxImage.Hand);

                _logger.Error(ex);
            }
            finally
            {
                
                Mouse.OverrideCursor = null;
            }
        }

        public IEnumerable<FederatedView> AssembleViews
        {
            get { return _assembleViews; }
            set
            {
                _assembleViews = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AssembleViews)));

                // Assigning views opens the view drop-down so the user can pick one.
                _mw.ComboBoxAdvViews.IsDropDownOpen = true;
            }
        }

        /// <summary>
        /// Raises no change notification, so code that sets it raises PropertyChanged itself.
        /// </summary>
        public FederatedView AssembleView { get; set; }
        internal ProjectSetting ProjectSetting { get; set; }

        private void ValidateEmailAddress(string value)
        {
            try
            {                
                MailAddress address = new MailAddress(value);
            }
            catch(Exception ex)
            {
                AddError(nameof(EmailAddress), "Enter valid email format. " + ex.Message);
                return;
            }

            RemoveError(nameof(EmailAddress));
        }

        public bool CanConnect()
        {
            // disable if we have any errors or the URL is equal to its initial value.
            if (HasErrors || string.Equals(_URL, SomeSiteAssembleSystemsExp))
                return false;
            return true;
        }

        internal void LogoutFromAssemble()
        {
            // Blocks the calling thread until logout finishes.
            Task.Run(() => this.Assemble.Logout()).Wait();
        }

        internal void LoginToAssemble()
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                // Uses the current field values, which may still be marked as errors if the caller
                // did not check CanConnect.
                this.Assemble.SetLoginParams(new LoginParams(_URL, _emailAddress));
                Task.Run(() => this.Assemble.Login(false)).Wait();

                if (this.Assemble.Client != null)
                {
                    // Goes through the setter, so a user name that differs from the one typed
                    // clears loaded data and is validated again.
                    EmailAddress = this.Assemble._loginParams.UserName;

                    // Result blocks until the project list arrives.
                    var projects = Task.Run(() => this.Assemble.GetProjects()).Result;
                    // A null result becomes a null list, and the setter still opens the drop-down.
                    AssembleProjects = projects != null ? projects.Where(p => !p.IsArchived).OrderBy(p => p.ProjectName) : null;
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ClassEditorException.GetMessage(ex), "Error occured", MessageBoxButton.OK, MessageBoxImage.Hand);

                _logger.Error(ex);
            }
            finally
            {                
                Mouse.OverrideCursor = null;               
            }
        }

        public LoginParams SelectedLoginParams
        {
            get { return _selectedLoginParams; }
            set
            {
                // Null and the current value are ignored, and no change notification is raised in
                // any case.
                if (value == null)
                    return;

                if (_selectedLoginParams == value)
                    return;

                _selectedLoginParams = value;
            }
        }
    }

    /// <summary>
    /// Holds the property sequence as it was passed in, without copying it.
    /// </summary>
    internal class ProjectPropertiesChangeEvent
    {
        internal IEnumerable<Property> Properties { get; private set; }

        internal ProjectPropertiesChangeEvent(IEnumerable<Property> props)
        {
            this.Properties = props;
        }
    }    
}
