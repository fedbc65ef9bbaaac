/*
 * Backs the preferences screen for App.CurrentUser. It shows name, role, unit and device code,
 * saves the camera choice, and opens the resync, bug report and environment preference pages. Sync
 * checks connectivity first; when online and the user confirms, it awaits token validation and
 * then replaces the main page with the download page.
 */
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.Views;
using SQLite;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DormeTo.Coletor.ViewModels
{
    [Preserve(AllMembers = true)]
    public class PreferencesViewModel : BaseViewModel
    {
        public Command SyncData { get; set; }

        private string _userName;
        public string UserName { get => _userName; set => SetProperty(ref _userName, value, nameof(UserName)); }
        private string _roleName;
        public string RoleName { get => _roleName; set => SetProperty(ref _roleName, value, nameof(RoleName)); }
        private string _unitName;
        public string UnitName { get => _unitName; set => SetProperty(ref _unitName, value, nameof(UnitName)); }
        private string _deviceCode;
        public string DeviceCode { get => _deviceCode; set => SetProperty(ref _deviceCode, value, nameof(DeviceCode)); }

        public User User { get; set; }
        public Command ChangeCamera { get; }
        public Command ToggleSwitchCamera { get; set; }
        public Command ReportBugCommand { get; set; }
        public Command SetEnvironmentPreferencesCommand { get; set; }

        public PreferencesViewModel() : base()
        {
            User = App.CurrentUser;
            // Requires App.CurrentUser with Name, Role and Unit set. The name uses the same
            // first-word "Name [Login]" format as the side menu.
            UserName = $"{App.CurrentUser.Name.Split(' ')[0]} [{App.CurrentUser.Login}]";
            RoleName = App.CurrentUser.Role.Name;
            UnitName = App.CurrentUser.Unit.Name;
            SyncData = new Command(ExecuteSyncDataAsync);
            ChangeCamera = new Command<bool>(ExecuteChangeCamera);
            ToggleSwitchCamera = new Command(ExecuteToggleSwitchCamera);
            ReportBugCommand = new Command(async () => await ExecuteReportBug());
            SetEnvironmentPreferencesCommand = new Command(async () => await SetEnvironmentPreferences());
            // When the unit has no device code, DeviceCode stays null.
            if (App.CurrentUser.Unit.DeviceCode.HasValue)
                DeviceCode = string.Format(AppResources.DeviceCode, App.CurrentUser.Unit.DeviceCode.Value);

        }

        public void ExecuteToggleSwitchCamera()
        {
            // Flips only the in-memory flag; nothing is saved, unlike ExecuteChangeCamera.
            User.FrontCamera = !User.FrontCamera;
        }

        /// <summary>
        /// Writes the toggle value to the users table with a parameterized update keyed on the
        /// current user's Identifier, then copies it to App.CurrentUser. User was taken from
        /// App.CurrentUser in the constructor, so the last assignment keeps the two in step if
        /// App.CurrentUser has since been replaced.
        /// </summary>
        public void ExecuteChangeCamera(bool isToggled)
        {
            using (var conn = new Database().GetConnection())
            {
                User.FrontCamera = isToggled;
                var query = "update users set FrontCamera = ? where users.Identifier = ?";
                conn.Execute(query, User.FrontCamera, App.CurrentUser.Identifier);
            }
            
            App.CurrentUser.FrontCamera = User.FrontCamera;
        }

        private async void ExecuteSyncDataAsync()
        {
            // Only OK can lead to a download. InternetOffline and ApiOffline each show their own
            // untitled message, and any other value does nothing.
            switch (new ApiSync().IsOnline())
            {
                case EConnection.OK:
                    if (await Application.Current.MainPage.DisplayAlert(AppResources.DownloadData, AppResources.DownloadDataDialog, AppResources.Download, AppResources.Cancel))
                    {
                        // Token validation is awaited before the page swap, so the download page
                        // opens only after it finishes.
                        await App.ValidateToken();
                        Application.Current.MainPage = new NavigationPage(new DownloadDataPage());
                    }
                    break;
                case EConnection.InternetOffline:
                    await Application.Current.MainPage.DisplayAlert(null, AppResources.ConnectionProblem, "OK");
                    break;
                case EConnection.ApiOffline:
                    await Application.Current.MainPage.DisplayAlert(null, AppResources.ApiProblem, "OK");
                    break;
            }
        }

        private async Task ExecuteReportBug()
        {
            // Needs storage permission. Unlike the login screen's report command, this pushes the
            // report page onto the navigation stack, so back returns here.
            if (!await Util.CheckPermissionStoragePermissionStatus().ConfigureAwait(true))
                return;

            await App.PushAsync(new ReportErrorPage());
        }

        private async Task SetEnvironmentPreferences()
        {
            await App.PushAsync(new EnvironmentPreferencesPage());
        }

    }
}
