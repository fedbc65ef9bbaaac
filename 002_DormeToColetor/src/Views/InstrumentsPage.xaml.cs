/*
 * Shows the instruments list page: the constructor sets localized texts and binds an
 * InstrumentsViewModel built with the navigation service. Each appearance runs the view model's
 * async initialization and adds a footer spacer once. Back presses are held until the user
 * confirms, then the app is closed.
 */
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using DormeTo.Coletor.CustomRenderers;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class InstrumentsPage : ContentPage
    {
        /// <summary>
        /// Stays false until the exit dialog is confirmed and is never reset afterwards.
        /// </summary>
        bool _canClose = false;
        public InstrumentsPage()
        {
            InitializeComponent();
            
            Title = AppResources.Instruments;
            SearchBar.Placeholder = AppResources.PhSearch;
            LblAddInstrument.Text = AppResources.LblAddInstrument;
            BtnFilter.Text = AppResources.BtnFilter;

            var Navigation = DependencyService.Get<INavigationService>();
            BindingContext = new InstrumentsViewModel(Navigation);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await OnAppearingAsync();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private async Task OnAppearingAsync()
        {
            // Runs on every appearance, not only the first.
            if (BindingContext is IInitialize vmi)
            {
                await vmi.InitializeAsync();
            }
            if (CollectionView.Footer is null)
            {
                // Adds 100 units of blank space after the last item.
                CollectionView.Footer = new BoxView { HeightRequest = 100 };
            }
        }

        protected override bool OnBackButtonPressed()
        {
            if (!_canClose)
            {
                // Not awaited, so the handler can return at once while the dialog is open.
                MessageAsync();
                // True cancels the default back navigation.
                return true;
            }
            else
            {
                base.OnBackButtonPressed();
                DependencyService.Get<IAndroidMethods>().CloseApp();
                return false;
            }
        }

        private async void MessageAsync()
        {
            if (await DisplayAlert(null, AppResources.CloseApp, AppResources.Close, AppResources.Cancel))
            {
                _canClose = true;
                // Re-enters the handler with the flag set, so it takes the close branch.
                OnBackButtonPressed();
            }
        }
    }
}
