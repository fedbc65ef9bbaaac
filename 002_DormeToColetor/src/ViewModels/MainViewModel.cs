/*
 * Backs the main page and records a session event when it is created. Logout first asks for
 * confirmation, then marks the current user inactive in the database, clears App.CurrentUser,
 * App.Token and the configuration's LoginDate, and shows the login page. The logout methods are
 * static so other view models can call them.
 */
using Microsoft.AppCenter.Crashes;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.Views;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DormeTo.Coletor.ViewModels
{
    [Preserve(AllMembers = true)]
    public class MainViewModel : BaseViewModel
    {
        public ICommand LogoutCommand { get; set; }

        public MainViewModel()
        {
            PageName = "DormeTo - " + AppResources.Collector;
            LogoutCommand = new Command(ExecuteLogoutCommand);
            Util.TrackEvent("SESSION-USER");
        }

        /// <summary>
        /// Async void wrapper so it can serve both as a Command action and as a direct call from
        /// MasterViewModel; callers cannot await it.
        /// </summary>
        public static async void ExecuteLogoutCommand()
        {
            await LogoutAsync();
        }

        private static async Task LogoutAsync()
        {
            if (await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.LogOutIntention, AppResources.Yes, AppResources.No))
            {
                using (var conn = new Database().GetConnection())
                {
                    // The user row is updated before App.CurrentUser is set to null, because the
                    // update uses that same object. App.Configuration is saved with LoginDate
                    // cleared in the same connection.
                    App.CurrentUser.IsActive = false;
                    conn.Update(App.CurrentUser);
                    App.Token = null;
                    App.CurrentUser = null;
                    App.Configuration.LoginDate = null;
                    conn.Update(App.Configuration);
                }

                Application.Current.MainPage = new LoginPage();

            }
        }

    }
}
