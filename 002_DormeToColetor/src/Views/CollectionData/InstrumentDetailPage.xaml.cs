/*
 * Shows one instrument from the view model's collection in a popup. The constructor binds the page
 * to the view model and then copies the instrument's fields into the named labels once, writing
 * "-" for any missing value. The XAML uses that binding to show or hide labels by
 * Collection.IsAssay and to fill the band list. Tapping the close label pops the popup.
 */
using System;
using System.Threading.Tasks;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views.CollectionData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstrumentDetailPage : PopupPage
    {
        public CollectionDataViewModel ViewModel { get; set; }

        public InstrumentDetailPage(CollectionDataViewModel viewModel)
        {
            // Must run before any lbl or BandList field is touched, because it creates those named
            // controls.
            InitializeComponent();

            ViewModel = viewModel;

            lblClose.Text = AppResources.Close;

            // The XAML bindings for IsVisible and for the band list's ItemsSource resolve against
            // this context, while label texts are assigned directly and never refreshed.
            BindingContext = ViewModel;

            SetStrings();

            BandList.ItemTapped += BandList_ItemTapped;
        }

        private void BandList_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            // Clearing the selection keeps a tapped band from staying highlighted, so the list
            // works as a read-only display.
            BandList.SelectedItem = null;
        }

        protected virtual Task OnAppearingAnimationEnd()
        {
            // Fades the content to half opacity over 250 ms.
            return Content.FadeTo(0.5, 250);
        }

        protected virtual Task OnDisappearingAnimationBegin()
        {
            // Fades the content back to full opacity over 250 ms.
            return Content.FadeTo(1, 250);
        }

        private void SetStrings()
        {
            // Labels for both assays and non-assays are filled every time, and the XAML hides
            // whichever set does not apply.
            lblName.Text = ViewModel.Collection.Instrument.CodeFormated;
            lblSupplier.Text = AppResources.Manufacturer;
            lblSupplierValue.Text = ViewModel.Collection.Instrument.Supplier == null ? "-" : ViewModel.Collection.Instrument.Supplier.Name;
            lblModel.Text = AppResources.Model;
            lblModelValue.Text = ViewModel.Collection.Instrument.InstrumentModel == null ? "-" : ViewModel.Collection.Instrument.InstrumentModel.Name;
            lblSector.Text = AppResources.Sector;
            lblSectorValue.Text = ViewModel.Collection.Instrument.CurrentSector == null ? "-" : ViewModel.Collection.Instrument.CurrentSector.Name;
            lblBandList.Text = AppResources.Bands + ": ";
            lblExpirationData.Text = AppResources.SampleExpirationDate;
            lblExpirationDataValue.Text = ViewModel.Collection.Instrument.ExpirationDate.HasValue ? ViewModel.Collection.Instrument.ExpirationDate.Value.ToString(AppResources.DateFormat) : "-";
            lblCollectDate.Text = AppResources.CollectDate;
            lblCollectDateValue.Text = ViewModel.Collection.Instrument.CollectDate.HasValue ? ViewModel.Collection.Instrument.CollectDate.Value.ToString(AppResources.DateFormat) : "-";
            lblCollectPlaceName.Text = AppResources.CollectPlaceName;
            // A whitespace-only value counts as missing and shows "-".
            lblCollectPlaceNameValue.Text = !string.IsNullOrWhiteSpace(ViewModel.Collection.Instrument.CollectPlaceName) ? ViewModel.Collection.Instrument.CollectPlaceName : "-";
            lblCollectPlaceAddress.Text = AppResources.Address;
            lblCollectPlaceAddressValue.Text = !string.IsNullOrWhiteSpace(ViewModel.Collection.Instrument.CollectPlaceAddress) ? ViewModel.Collection.Instrument.CollectPlaceAddress : "-";
            lblCollectPlaceCity.Text = AppResources.City;
            lblCollectPlaceCityValue.Text = ViewModel.Collection.Instrument.CollectPlaceCity != null ? ViewModel.Collection.Instrument.CollectPlaceCity.Name : "-";
            // Appending null leaves the city text unchanged, so with no city but a state acronym
            // "SP" the label reads "- - SP".
            lblCollectPlaceCityValue.Text += ViewModel.Collection.Instrument.CollectPlaceState != null ? " - " + ViewModel.Collection.Instrument.CollectPlaceState.Acronym : null;
            lblCollectPlaceNeighborhood.Text = AppResources.Neighborhood;
            lblCollectPlaceNeighborhoodValue.Text = ViewModel.Collection.Instrument.CollectPlaceNeighborhood != null ? ViewModel.Collection.Instrument.CollectPlaceNeighborhood.Name : "-";
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Wired to lblClose in the XAML; the returned task is not awaited, so this handler
            // returns before the exit animation ends.
            Application.Current.MainPage.Navigation.PopPopupAsync(true);
        }
    }
}
