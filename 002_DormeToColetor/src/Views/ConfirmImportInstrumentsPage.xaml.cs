/*
 * Labels this page's controls with localized resource strings and binds a view model built with
 * the navigation service from DependencyService. Each time the page appears, it lets that view
 * model initialize itself and then gives the list a spacer footer.
 */
using System;
using System.Threading.Tasks;
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.Controls;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.ViewModels;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DormeTo.Coletor.Resources;

namespace DormeTo.Coletor.Views
{
    public partial class ConfirmImportInstrumentsPage : ContentPage
    {

        public ConfirmImportInstrumentsPage() : base()
        {
            InitializeComponent();

            Title = AppResources.TitleConfirmDownloadInstruments;
            LblServiceOrder.Text = AppResources.LblServiceOrder;
            LblSector.Text = AppResources.LblTargetSector;
            LblInstruments.Text = AppResources.LblInstrumentInsertInServiceOrder;
            LblAddInstrument.Text = AppResources.BtnConfirDownload;

            var navService = DependencyService.Get<INavigationService>();
            BindingContext = new ConfirmImportInstrumentsViewModel(navService);

        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await OnAppearingAsync();
        }

        private async Task OnAppearingAsync()
        {
            // Initialization runs only when the view model implements IInitialize, and it runs on
            // every appearance, not just the first.
            if (BindingContext is IInitialize initialize)
            {
                await initialize.InitializeAsync();

            }

            // The null check adds the 100-unit spacer only on the first appearance and keeps it
            // afterward.
            if (CollectionView.Footer == null)
                CollectionView.Footer = new BoxView() { HeightRequest = 100 };
        }
    }
}
