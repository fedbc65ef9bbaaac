/*
 * Shows a searchable list of bands with localized labels. Each time the page appears, it
 * initializes the bound view model and adds a footer spacer; when it disappears, it unsubscribes
 * the view model's events.
 */
using System;
using System.Threading.Tasks;
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views.InstrumentData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstrumentDataBandListPage : ContentPage
    {

        public InstrumentDataViewModel ViewModel { get; set; }

        public InstrumentDataBandListPage()
        {
            InitializeComponent();
            Title = AppResources.Bands;
            BtnAdd.Text = AppResources.AddBand.ToUpper();
            SrcBands.Placeholder = AppResources.Search;
            // This is null when the XAML binding context is not an InstrumentDataViewModel.
            ViewModel = BindingContext as InstrumentDataViewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await OnAppearingAsync();
        }

        private async Task OnAppearingAsync()
        {

            // Runs on every appearance, not only the first, passing 1.
            if (BindingContext is IInitializeTab viewModel)
                await viewModel.InitializeAsync(1);

            // The null check keeps repeated appearances from replacing the existing 100-unit
            // spacer.
            if (ColectionBands.Footer == null)
                ColectionBands.Footer = new BoxView { HeightRequest = 100 };
        }

        protected override void OnDisappearing()
        {
            // Pairs with the initialization in OnAppearingAsync; the null-conditional skips the
            // call for other binding contexts.
            base.OnDisappearing();

            (BindingContext as InstrumentDataViewModel)?.UnsubscribeEvent();
        }
    }
}
