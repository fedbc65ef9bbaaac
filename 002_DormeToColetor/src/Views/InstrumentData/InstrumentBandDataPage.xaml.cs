/*
 * Page for entering an instrument band: it builds an InstrumentBandDataViewModel from the band
 * list, the band and the navigation service resolved through DependencyService, binds it, and
 * fills labels and placeholders with localized texts. Pressing Enter in the name, min and max
 * entries moves focus to the next field. On appearing, it focuses the name entry and then awaits
 * InitializeAsync when the binding context implements IInitialize.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views.InstrumentData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstrumentBandDataPage : ContentPage
    {
        public InstrumentBandDataViewModel ViewModel { get; set; }

        public InstrumentBandDataPage(List<Model.InstrumentBand> instrumentBands, Model.InstrumentBand band)
        {
            InitializeComponent();
            var navigationService = DependencyService.Get<INavigationService>();
            this.ViewModel = new InstrumentBandDataViewModel(instrumentBands, band, navigationService);
            // The same instance is exposed as ViewModel, so OnAppearingAsync initializes this view
            // model unless BindingContext is later replaced.
            BindingContext = ViewModel;
            Title = AppResources.AddBand;
            lblName.Text = AppResources.Name;
            lblMinValue.Text = AppResources.MinValue;
            lblMaxValue.Text = AppResources.MaxValue;
            lblUnit.Text = AppResources.MeasurementUnit;
            lblPrecision.Text = AppResources.Precision;

            txtName.Placeholder = AppResources.Name;
            txtMinValue.Placeholder = AppResources.MinValue;
            txtMaxValue.Placeholder = AppResources.MaxValue;
            txtPrecision.Placeholder = AppResources.Precision;
            pckUnit.Placeholder = AppResources.NoItemSelected;

            txtName.Completed += (s, e) => { txtMinValue.Focus(); };
            txtMinValue.Completed += (s, e) => { txtMaxValue.Focus(); };
            // Precision ends the chain; its Completed has no handler, so focus stays there.
            txtMaxValue.Completed += (s, e) => { txtPrecision.Focus(); };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            txtName.Focus();
            // The name entry gets focus before initialization finishes, since Focus is called
            // before the await.
            await OnAppearingAsync();
        }

        private async Task OnAppearingAsync()
        {
            // Contexts that do not implement IInitialize are skipped, and the page shows without
            // initialization.
            if (this.BindingContext is IInitialize bindingContext)
            {
                await bindingContext.InitializeAsync();
            }
        }
    }
}
