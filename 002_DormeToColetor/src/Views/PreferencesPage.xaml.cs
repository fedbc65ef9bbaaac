/*
 * Builds the preferences screen by creating a view model as its binding context and filling its
 * labels and buttons with localized texts, the last sync time and the app version. When the page
 * is left, it hands the camera switch state to the view model.
 */
using System;
using DormeTo.Coletor.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreferencesPage
    {
        public ViewModels.PreferencesViewModel ViewModel { get; set; }

        public PreferencesPage()
        {
            InitializeComponent();

            ViewModel = new ViewModels.PreferencesViewModel();
            BindingContext = ViewModel;

            Title = AppResources.Preferences;

            lblSync.Text = AppResources.DownloadAllData;
            btnSync.Text = AppResources.Download;

            lblFrontCamera.Text = AppResources.FrontFacingCamera;
            // Stays null when no sync has been recorded, so no text shows. Otherwise the date is
            // formatted with the localized format string.
            LastSyn.Text = App.Configuration.LastSync != null ? AppResources.LastSync + " " + App.Configuration.LastSync.Value.ToString(AppResources.DateTimeFormated) : null;
            AppVersion.Text = AppResources.Version + " " + Xamarin.Essentials.VersionTracking.CurrentVersion;

            btnSendReport.Text = AppResources.Send;
            lblSendReport.Text = AppResources.ReportBug;

            btnSetPreferences.Text = AppResources.ActionEdit;
            lblSetPreferences.Text = AppResources.GlobalAmbientConditionSettings;
        }

        void CameraSwitch_Tapped(object sender, EventArgs e)
        {
            // Tapping the row leaves the toggle to the view model.
            ViewModel.ExecuteToggleSwitchCamera();
        }

        protected override void OnDisappearing()
        {
            // The camera choice is committed only on leaving the page, using the switch state at
            // that moment.
            ViewModel.ExecuteChangeCamera(CameraSwitch.IsToggled);

            base.OnDisappearing();
        }
    }
}
