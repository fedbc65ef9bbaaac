/*
 * Shows the general-data tab of an instrument form. The constructor sets the title, labels and
 * picker placeholders from localized resources. Each time the page appears, it asks its binding
 * context to initialize itself if that context implements IInitializeTab.
 */
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views.InstrumentData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstrumentDataGeneralPage : ContentPage
    {
        public InstrumentDataViewModel ViewModel { get; set; }

        public InstrumentDataGeneralPage()
        {
            // InitializeComponent must run before the texts below are set, so that the named
            // controls exist.
            InitializeComponent();

            Title = AppResources.GeneralData;
            lblCode.Text = AppResources.Code;
            lblSerialNumber.Text = AppResources.SerialNumber;
            lblCustomerSector.Text = AppResources.CustomerSector;
            pckCustomerSector.Placeholder = AppResources.NoItemSelected;
            lblInstrumentType.Text = AppResources.InstrumentType;
            pckInstrumentType.Placeholder = AppResources.NoItemSelected;
            lblInstrumentModel.Text = AppResources.InstrumentModel;
            pckInstrumentModel.Placeholder = AppResources.NoItemSelected;
            lblSupplier.Text = AppResources.Supplier;
            pckSupplier.Placeholder = AppResources.NoItemSelected;
            lblSector.Text = AppResources.Sector;
            pckSector.Placeholder = AppResources.NoItemSelected;
            lblFrequency.Text = AppResources.LblFrequency;
            lblMonths.Text = AppResources.LblMonths;
            lblServiceOrder.Text = AppResources.ServiceOrder;
            pckServiceOrder.Placeholder = AppResources.NoItemSelected;

            // This is read only once, here. If BindingContext is assigned later, or is not an
            // InstrumentDataViewModel, this property stays null.
            ViewModel = BindingContext as InstrumentDataViewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Initialization runs on every appearance, not only the first.
            await OnAppearingAsync();
        }

        private async Task OnAppearingAsync()
        {
            IInitializeTab viewModel = BindingContext as IInitializeTab;

            // A null context or one that does not implement IInitializeTab is skipped without
            // error.
            if (viewModel != null)
            {
                await viewModel.InitializeAsync(0);
            }
        }
    }
}
