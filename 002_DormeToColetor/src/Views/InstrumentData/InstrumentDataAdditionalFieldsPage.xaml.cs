/*
 * Localizes the additional-fields page, then on each appearance hands its field layout to the
 * bound view model and asks any IInitializeTab binding context to initialize with argument 2.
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
    public partial class InstrumentDataAdditionalFieldsPage
    {
        public InstrumentDataAdditionalFieldsPage()
        {
            InitializeComponent();
            Title = AppResources.AditionalFields;
            lblNoAditionalFields.Text = AppResources.InstrumentTypeHasNoAditionalField;
        }

        protected async override void OnAppearing()
        {
            // The view model receives the layout before the initialization call is awaited.
            base.OnAppearing();
            ((InstrumentDataViewModel)BindingContext).StlAdditionalFields = stlAditionalFields;
            await OnAppearingAsync();
        }

        private async Task OnAppearingAsync()
        {
            // Other binding contexts skip initialization.
            if (BindingContext is IInitializeTab tabManager)
                await tabManager.InitializeAsync(2);
        }
    }
}
