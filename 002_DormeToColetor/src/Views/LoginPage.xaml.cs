/*
 * Builds the login screen by creating a LoginViewModel as its binding context and filling the
 * placeholders, labels and version text from localized resources. Pressing Enter in the username
 * field moves focus to the password field. Pressing Enter in the password field runs the view
 * model's login command.
 */
using System;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginViewModel ViewModel { get; set; }

        public LoginPage()
        {
            InitializeComponent();

            ViewModel = new LoginViewModel();

            BindingContext = ViewModel;

            // The username hint shows the user-at-domain form that the field expects.
            TxtUsername.Placeholder = $"{AppResources.Username}@{AppResources.Domain}";
            TxtPassword.Placeholder = AppResources.Password;

            LblLogin.Text = AppResources.LogIn.ToUpper();
            LblQRLogin.Text = AppResources.QRLogin.ToUpper();
            BtnReport.Text = AppResources.ReportBug;

            TxtUsername.Completed += (s, e) =>
            {
                TxtPassword.Focus();
            };

            TxtPassword.Completed += (s, e) =>
            {
                ViewModel.LoginCommand.Execute(null);
            };

            lblVersion.Text = $"{AppResources.Version} {Xamarin.Essentials.VersionTracking.CurrentVersion}";
        }
    }
}
