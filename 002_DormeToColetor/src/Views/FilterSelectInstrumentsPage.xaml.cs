/*
 * Code-behind for a filter page with customer and instrument-type labels. It localizes its texts
 * and binds a FilterSelectInstrumentsViewModel created with the navigation service from
 * DependencyService. It then initializes that view model whenever the page appears.
 */
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterSelectInstrumentsPage : ContentPage
    {
        public FilterSelectInstrumentsPage()
        {
            InitializeComponent();

            LblCustomer.Text = AppResources.Customer;
            LblInstrumentType.Text = AppResources.LblInstrumentTypes;
            BtnClearFilter.Text = AppResources.BtnClearFilter;

            Title = AppResources.TitleFilter;

            var navigationService = DependencyService.Get<INavigationService>();
            BindingContext = new FilterSelectInstrumentsViewModel(navigationService);
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            await OnAppearingAsync();
        }

        /// <summary>
        /// Initialization repeats on every appearance of the page and is skipped when the binding
        /// context does not implement IInitialize.
        /// </summary>
        async Task OnAppearingAsync()
        {
            if (BindingContext is IInitialize viewModel)
            {
                await viewModel.InitializeAsync();
            }
        }

    }
}
