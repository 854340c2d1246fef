/*
 * Shows the project-selection window modally and, on confirmation, records the sign-in details and
 * the chosen project and view in the project settings, then refreshes the title and opens that
 * view. The new window's view model is given the current Assemble model and project settings
 * before it is shown. A Cancel result ends the command without changing anything.
 */
using Assemble.Desktop.Common.Models;
using Assemble.Desktop.Login.Models;
using ClassEditor.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ClassEditor.Commands
{
    class OpenAssembleDialogCommand : BaseCommand
    {
        MainWindowVM _mainWindowViewModel;
        public OpenAssembleDialogCommand(MainWindowVM mwvm)
        {
            _mainWindowViewModel = mwvm;
        }
        public override bool CanExecute(object parameter)
        {
            return !_mainWindowViewModel.IsBusy;
        }
        public override void Execute(object parameter)
        {
            var wnd = new OpenAssembleWindow();
            var viewModel = wnd.DataContext as OpenAssembleVM;
            viewModel.Assemble = _mainWindowViewModel.AssembleM;
            viewModel.ProjectSetting = _mainWindowViewModel.ClassEditorSettings.ProjectSetting;
            wnd.Owner = parameter as Window;
            wnd.ShowDialog();
            // ShowDialog blocks until the window closes, so DialogResult here is whatever
            // CancelAssembleCommand or OpenAssembleCommand set; any result other than Cancel goes
            // on.
            if (viewModel.DialogResult == System.Windows.Forms.DialogResult.Cancel) return;

            var loginParams = new LoginParams();
            loginParams.URI = viewModel.URL;
            loginParams.UserName = viewModel.EmailAddress;
            // The URL and email address are added to LoginParamsCache and the same LoginParams
            // object is then stored in the project settings.
            LoginParamsCache.AddEntry(loginParams);

            _mainWindowViewModel.ClassEditorSettings.ProjectSetting.LoginParams = loginParams;
            _mainWindowViewModel.ClassEditorSettings.ProjectSetting.ProjectID = viewModel.AssembleProject.Id;
            _mainWindowViewModel.ClassEditorSettings.ProjectSetting.ProjectName = viewModel.AssembleProject.ProjectName;
            _mainWindowViewModel.ClassEditorSettings.ProjectSetting.ViewID = viewModel.AssembleView.Id;
            _mainWindowViewModel.ClassEditorSettings.ProjectSetting.ViewName = viewModel.AssembleView.Name;

            _mainWindowViewModel.RefreshWindowTitle();
            _mainWindowViewModel.OpenAssemble(viewModel.AssembleView);
        }
    }
}
