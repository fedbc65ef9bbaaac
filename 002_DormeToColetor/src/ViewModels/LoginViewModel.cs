/*
 * Drives the login screen. Credentials typed as "user@domain", or read from a three-part QR code,
 * are split into user and domain. They are then checked online against the API or, when IsOnline
 * reports anything other than OK, against the User and Unit rows already stored on the device. A
 * successful login saves the token and user, sets App.CurrentUser and App.Token, and replaces the
 * main page with the download page or the main page. While a login runs, IsBusy is set and
 * IsActive is cleared; failure paths restore both and call ChangeCanExecute so the login button is
 * re-evaluated.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.Views;
using Xamarin.Forms;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace DormeTo.Coletor.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        private string _login;
        private string _password;
        private bool _isActive;
        public string Login
        {
            get => _login;
            set
            {
                // ChangeCanExecute runs only when SetProperty reports a change, so the button is
                // re-evaluated as the user types and becomes enabled once both fields hold
                // non-blank text.
                if (SetProperty(ref _login, value, nameof(Login)))
                    LoginCommand.ChangeCanExecute();
            }
        }
        public string Password
        {
            get => _password;
            set
            {
                if (SetProperty(ref _password, value, nameof(Password)))
                    LoginCommand.ChangeCanExecute();
            }
        }
        /// <summary>
        /// Set by the QR flow from the user's camera choice and then passed to
        /// Util.GetScanningOptions.
        /// </summary>
        public bool FrontCamera { get; set; }

        public bool UsedQRCode { get; set; }

        /// <summary>
        /// Cleared at the start of a login and set back to true on the failure and early-return
        /// paths.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set => SetProperty(ref _isActive, value, nameof(IsActive));
        }

        public Command LoginCommand { get; }
        public Command QRLoginCommand { get; set; }
        public Command ReportCommand { get; set; }
        public Command RecoveryBackupCommand { get; set; }

        public LoginViewModel() : base()
        {
            PageName = "DormeTo - " + AppResources.LogIn;
            IsBusy = false;
            IsActive = true;
            // LoginCommand is the only command here with a can-execute check. It depends on Login,
            // Password and IsBusy, so ChangeCanExecute must be called after those change for the
            // button state to update.
            LoginCommand = new Command(ExecuteLoginCommand, CanExecuteLoginCommand);
            QRLoginCommand = new Command(ExcecuteQRCommand);
            ReportCommand = new Command(ExecuteReportCommand);
            RecoveryBackupCommand = new Command(ExecuteRecoveryBackupCommand);
        }

        private void ExcecuteQRCommand()
        {
            QRCodeLogInMethod();
        }

        private void ExecuteLoginCommand()
        {
            LogInMethod(Login, Password);
        }

        private bool CanExecuteLoginCommand()
        {
            // Whitespace counts as blank, so Login "ana@lab" with Password " " gives false, and so
            // does any call while IsBusy is true.
            return !string.IsNullOrWhiteSpace(Login) && !string.IsNullOrWhiteSpace(Password) && !IsBusy;
        }

        /// <summary>
        /// This is async void, so nothing awaits it. Every exception is handled inside: the offline
        /// path has its own catch, and the outer catch logs to Crashes and shows the generic login
        /// error.
        /// </summary>
        private async void LogInMethod(string login, string password)
        {
            try
            {
                IsBusy = true;
                IsActive = false;
                // Splitting on "@" with RemoveEmptyEntries and then trimming turns " ana @ lab "
                // into ["ana","lab"]. "ana@" yields one part and is rejected below. "a@b@c"
                // passes, but only the first two parts are used.
                string[] loginParts = login.Split(new string[] { "@" }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < loginParts.Count(); i++)
                {
                    loginParts[i] = loginParts[i].Trim();
                }
                if (loginParts.Length < 2)
                {
                    IsBusy = false;
                    IsActive = true;

                    await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.LoginProblem, "OK");
                    LoginCommand.ChangeCanExecute();
                    return;
                }
                // An OK result takes the online path. Any other result falls to the check against
                // stored data.
                if (new ApiSync().IsOnline() == EConnection.OK)
                {
                    // syncOption stays true on a first login, or when no Unit matches the domain,
                    // so those logins go to the download page. The resync question is asked only
                    // when a Unit for this domain is already stored.
                    var syncOption = true;
                    // verify if has data on phone
                    Unit unit = null;
                    User userPrevius = null;
                    using (var conn = new Database().GetConnection())
                    {
                        if (conn.Table<Unit>().Any())
                        {
                            var domain = loginParts[1];
                            var userLogin = loginParts[0];
                            unit = conn.Table<Unit>().FirstOrDefault(u => u.Domain == domain);
                            // The previous user is found by login name alone, with no domain
                            // check. Its RoleIdentifier is copied onto the User returned by the
                            // API.
                            userPrevius = conn.Table<User>().FirstOrDefault(u => u.Login == userLogin);
                            if (unit != null)
                                syncOption = await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ResyncData, AppResources.Yes, AppResources.No);
                        }
                    }

                    // The API receives the trimmed "user@domain" and the password. The returned
                    // User then gets the local unit (null with UnitId 0 when none is stored), the
                    // password as typed and the bare login name.
                    User user = await ApiSync.GetUser($"{loginParts[0]}@{loginParts[1]}", password);
                    user.Unit = unit;
                    user.UnitId = unit?.Id ?? 0;
                    user.Password = password;
                    user.Login = loginParts[0];
                    user.RoleIdentifier = userPrevius?.RoleIdentifier;
                    //Check if Api return a token to validate if the login is sucessfull
                    if (string.IsNullOrWhiteSpace(user.Token.AccessToken))
                    {
                        // A blank AccessToken is treated as a rejected login. Nothing is saved,
                        // and the busy state is restored.
                        await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.LoginProblem, AppResources.Ok);
                        IsBusy = false;
                        IsActive = true;

                        //Chamando metodo para reabilitar o botão de login.
                        LoginCommand.ChangeCanExecute();

                        return;
                    }

                    // The token row is inserted first so that the Id assigned by the insert can be
                    // stored in user.TokenId before the user row is inserted or replaced.
                    var db = new Database();
                    var conn1 = db.GetConnection();

                    conn1.Insert(user.Token);

                    user.TokenId = user.Token.Id;
                    user.IsActive = true;
                    conn1.InsertOrReplace(user);

                    conn1.Dispose();

                    App.CurrentUser = user;
                    App.Token = user.Token;

                    // If the target page is already showing, busy state is cleared and MainPage is
                    // not rebuilt.
                    if (syncOption)
                    {
                        if (Application.Current.MainPage is NavigationPage navPage && navPage.CurrentPage is DownloadDataPage)
                        {
                            IsBusy = false;
                            IsActive = true;
                            return;
                        }
                        Application.Current.MainPage = new NavigationPage(new DownloadDataPage());
                    }
                    else
                    {
                        if (Application.Current.MainPage is NavigationPage navPage && navPage.CurrentPage is MainPage)
                        {
                            IsBusy = false;
                            IsActive = true;
                            return;
                        }
                        Application.Current.MainPage = new MainPage();
                    }
                }
                else
                {
                    User user = new User();
                    Unit unit = null;



                    try
                    {
                        using (var conn = new Database().GetConnection())
                        {
                            var domain = loginParts[1];
                            // The stored user is taken as the first row whose Password equals the
                            // entered one. The login succeeds only if that row has an Identifier,
                            // the typed domain matches a stored Unit and its Login equals the
                            // typed user name; any miss shows the login error.
                            user = conn.Table<User>().FirstOrDefault(u => u.Password == password);
                            unit = conn.Table<Unit>().FirstOrDefault(u => u.Domain == domain);

                            if (user != null && !string.IsNullOrWhiteSpace(user.Identifier) && unit != null && user.Login == loginParts[0])
                            {
                                // user.Token is inserted as a new row and the user is relinked to
                                // its Id. Role is then loaded by RoleIdentifier; conn.Get throws
                                // when no Role row has that key, which sends control to the catch
                                // below.
                                conn.Insert(user.Token);
                                user.TokenId = user.Token.Id;
                                user.IsActive = true;
                                user.Unit = unit;
                                user.Role = conn.Get<Role>(user.RoleIdentifier);
                                conn.InsertOrReplace(user);
                                App.CurrentUser = user;
                                App.Token = user.Token;
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.LoginProblem, AppResources.Ok);
                                IsBusy = false;
                                IsActive = true;

                                //Chamando metodo para reabilitar o botão de login.
                                LoginCommand.ChangeCanExecute();

                                return;
                            }
                        }

                        if (Application.Current.MainPage is NavigationPage navPage && navPage.CurrentPage is MainPage)
                        {
                            IsBusy = false;
                            IsActive = true;
                            return;
                        }
                        Application.Current.MainPage = new MainPage();
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from the offline path are logged to Crashes and shown as the
                        // generic login error here, so they do not reach the outer catch.
                        Crashes.TrackError(ex);
                        await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.LoginProblem, AppResources.Ok);
                        IsBusy = false;
                        IsActive = true;
                        //Chamando metodo para reabilitar o botão de login.
                        LoginCommand.ChangeCanExecute();
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the online path ends here, for example from GetUser or from a
                // User returned without a Token. Busy state and the button are restored.
                Crashes.TrackError(ex);
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.LoginProblem, AppResources.Ok);
                IsBusy = false;
                IsActive = true;
                LoginCommand.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Asks for camera permission, asks which camera to use and opens the scanner modally. The
        /// login itself happens in the scan callback.
        /// </summary>
        private async void QRCodeLogInMethod()
        {
            if (!await Util.CheckPermissionCameraPermissionStatus().ConfigureAwait(true))
                return;

            // DisplayAlert returns true for its accept button, RearCamera, so the negation makes
            // frontCamera true only when the FrontCamera button is chosen.
            var frontCamera = !await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.SelectCamera, AppResources.RearCamera, AppResources.FrontCamera).ConfigureAwait(true);

            FrontCamera = frontCamera;

            var scanningOptions = Util.GetScanningOptions(FrontCamera);

            var scanPage = new ZXingScannerPage(scanningOptions);

            // The scan callback may be raised off the UI thread, so popping the scanner, showing
            // alerts and logging in are posted with BeginInvokeOnMainThread.
            scanPage.OnScanResult += (result) =>
            {
                // Stop scanning
                scanPage.IsScanning = false;

                // The text must split on "::" into exactly three non-empty parts in the order
                // domain, user, password. For example, "lab::ana::pw" gives Login "ana@lab" and
                // Password "pw", which then go through the same parsing as typed input.
                var qrParts = result.Text.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries);

                if (qrParts.Length != 3)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Application.Current.MainPage.Navigation.PopModalAsync();
                        Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.InvalidQRCode, "OK");
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Pop the page and log in
                        Application.Current.MainPage.Navigation.PopModalAsync();
                        Login = $"{qrParts[1]}@{qrParts[0]}";
                        Password = qrParts[2];
                        UsedQRCode = true;
                        // Assigning Login and Password first also refreshes the login button.
                        // LogInMethod is async void and is not awaited.
                        LogInMethod(Login, Password);
                    });
                }
            };

            await Application.Current.MainPage.Navigation.PushModalAsync(scanPage);
        }

        private async void ExecuteReportCommand()
        {
            // Needs storage permission. The report page then replaces the whole main page instead
            // of being pushed onto the stack.
            if (!await Util.CheckPermissionStoragePermissionStatus().ConfigureAwait(true))
                return;

            Application.Current.MainPage = new NavigationPage(new ReportErrorPage());
        }

        private void ExecuteRecoveryBackupCommand()
        {
            // Backup import is handled entirely by the platform's IReportSender implementation.
            DependencyService.Get<IReportSender>().ImportDatabase();
        }

  
    }
}
