/*
 * Code-behind for the instrument filter page. The constructor sets the title and labels from
 * localized resources and binds a new FilterInstrumentsViewModel built with the navigation service
 * from DependencyService.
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
    public partial class FilterInstrumentsPage : ContentPage
    {
        public FilterInstrumentsPage()
        {
            InitializeComponent();

            LblServiceOrder.Text = AppResources.LblServiceOrders;
            LblSector.Text = AppResources.LblSectors;
            LblShow.Text = AppResources.ShowInstruments;
            BtnClearFilter.Text = AppResources.BtnClearFilter;

            Title = AppResources.TitleFilter;

            var navigationService = DependencyService.Get<INavigationService>();
            BindingContext = new FilterInstrumentsViewModel(navigationService);
        }

        /// <summary>
        /// Called on every appearance, so InitializeAsync runs each time the page is shown; a
        /// binding context without IInitialize is left as it is.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            await OnAppearingAsync();
        }

        async Task OnAppearingAsync()
        {
            if (BindingContext is IInitialize viewModel)
            {
                await viewModel.InitializeAsync();
            }
        }
    }
}
