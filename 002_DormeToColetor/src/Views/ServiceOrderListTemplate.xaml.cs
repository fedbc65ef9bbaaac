/*
 * Shows a searchable list of service orders with a download button, bound to a filter view model
 * built in the constructor. Each time the page appears, the view model is initialized, and a blank
 * footer is added to the list once.
 */
using System;
using System.Threading.Tasks;
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class ServiceOrderListTemplate : ContentPage
    {
        public ServiceOrderListTemplate(bool isField)
        {
            InitializeComponent();

            SrcTables.Placeholder = AppResources.Search;
            LblEmpty.Text = AppResources.NoServiceOrder;
            SrcTables.Placeholder = AppResources.Search;
            BtnSelect.Text = AppResources.ActionDownloadServiceOrder.ToUpper();


            var navigationService = DependencyService.Get<INavigationService>();
            // The isField flag is passed to the view model unchanged.
            BindingContext = new ServiceOrdersFilterViewModel(navigationService, isField);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await OnAppearingAsync();
        }

        private async Task OnAppearingAsync()
        {
            // Only a binding context that implements IInitialize is initialized, and this runs
            // again on every appearance.
            if (BindingContext is IInitialize viewModel)           
            {
                await viewModel.InitializeAsync();              
            }

            // The null check keeps later appearances from replacing the footer, which leaves 100
            // units of blank space after the last row.
            if(tablesColection.Footer == null)
                tablesColection.Footer = new BoxView { HeightRequest = 100 };
        }

    }
}
