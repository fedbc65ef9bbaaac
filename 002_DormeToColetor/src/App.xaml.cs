/*
 * Starts the app by ensuring a device id, then reading the configuration, signed-in user and that
 * user's token from the local database in a single session to choose between the login and main
 * screens. The static properties hold this session state for the rest of the app. OnStart starts
 * crash and usage reporting. The navigation helpers assume the main screen is in place.
 * ValidateToken signs in again with the stored credentials when no token is held, then saves the
 * new token.
 */
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.CustomRenderers.DraggableList;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Services;
using DormeTo.Coletor.Views;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using SQLite;

using System;
using System.Globalization;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace DormeTo.Coletor
{
    public partial class App : Application
    {
        /// <summary>
        /// Culture name from the current culture, for example "pt-BR".
        /// </summary>
        public static string CurrentLanguage
        {
            get
            {
                return CultureInfo.CurrentCulture.ToString();
            }
        }

        public static Configuration Configuration { get; set; }
        /// <summary>
        /// Copied from the loaded user at startup and replaced by ValidateToken after a new
        /// sign-in.
        /// </summary>
        public static Token Token { get; set; }

        public static User CurrentUser { get; set; }

        public static bool IsRootPage { get; set; } = false;

        public static bool CheckVersion { get; set; } = true;

        /// <summary>
        /// Set once, from the constructor argument.
        /// </summary>
        public static IDraggableViewCell DraggableViewCell;

        public App(IDraggableViewCell draggableViewCell)
        {
            InitializeComponent();

            RegisterDependencies();

            DraggableViewCell = draggableViewCell;

            // A new id is created only when the stored one is blank, so an existing id is kept.
            if (string.IsNullOrWhiteSpace(Settings.DeviceId))
                Settings.DeviceId = Guid.NewGuid().ToString();

            Util.Random = new Random();

            try
            {
                // Configuration, user and token are read before the database is disposed; Token
                // stays null when no user is stored.
                using (var db = new Database())
                {
                    Configuration = db.GetConfiguration();
                    CurrentUser = User.GetCurrentUser(db.GetConnection());
                    Token = CurrentUser?.Token;
                }

                if (CurrentUser == null)
                    MainPage = new LoginPage();
                else
                {
                    MainPage = new MainPage();
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading falls back to the login screen.
                Console.WriteLine(ex.Message);
                MainPage = new LoginPage();
            }
        }

        protected override void OnStart()
        {
            // Handle when your app starts
            AppCenter.Start("android={android-app-secret};" +
                  "ios={ios-app-secret};",
                  typeof(Analytics), typeof(Crashes));

            // Only reported when a user was loaded at startup, after reporting has been started
            // above.
            if (CurrentUser != null)
                Util.TrackEvent("USER-BY-UNIT", null);
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }

        void RegisterDependencies()
        {
            DependencyService.Register<INavigationService, NavigationService>();
        }

        public static async Task PushAsync(Page page)
        {
            // Requires the main page to be a MainPage; the page goes onto its Detail navigation
            // stack.
            await ((Current.MainPage as MainPage).Detail).Navigation.PushAsync(page);
        }

        public static void PopAsync()
        {
            if (Current.MainPage is MainPage)
                (Current.MainPage as MainPage).Detail.Navigation.PopAsync();
            else
            {
                // Outside the main screen, with no signed-in user, the login screen replaces the
                // current page.
                if (CurrentUser == null)
                    Current.MainPage = new LoginPage();
            }
        }

        public static async Task ValidateToken()
        {
            if (Token == null || string.IsNullOrWhiteSpace(Token.AccessToken))
            {
                using (var conn = new Db.Database().GetConnection())
                {
                    var unit = conn.Get<Unit>(CurrentUser.UnitId);
                    var user = await DormeTo.Coletor.Helpers.ApiSync.GetUser($"{CurrentUser.Login}@{unit.Domain}", CurrentUser.Password);
                    // The new token row is inserted first so its Id can be linked to the user in
                    // memory and in the users table.
                    conn.Insert(user.Token);
                    CurrentUser.TokenId = user.Token.Id;
                    conn.Execute("update users set TokenId=? where Identifier=?", user.Token.Id, user.Identifier);

                    Token = user.Token;
                }
            }
        }
    }
}
