/*
 * Lists service orders through a view model set as the binding context, reloads them each time the
 * page appears, and makes the back button clear any selection before it leaves.
 */
using DormeTo.Coletor.Model;
using DormeTo.Coletor.ViewModels;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DormeTo.Coletor.Resources;

namespace DormeTo.Coletor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceOrderSelectionPage : ContentPage
    {
        public ServiceOrderSelectionViewModel ViewModel { get; set; }
        public bool IsOnline { get; set; }

        public ServiceOrderSelectionPage()
        {
            InitializeComponent();
            SearchBar.Placeholder = AppResources.PhSearch;
            ViewModel = new ServiceOrderSelectionViewModel();
            // The cast in OnAppearing relies on BindingContext being this same ViewModel instance.
            BindingContext = ViewModel;
            Title = AppResources.ServiceOrderSelection;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as ServiceOrderSelectionViewModel).ExecuteGetServiceOrdersCommand();
        }

        protected override bool OnBackButtonPressed()
        {
            // With any visible order selected, a back press only deselects the visible orders and
            // returns true, which cancels navigation.
            if (ViewModel.VisibleServiceOrders.Any(x => x.IsSelected))
            {
                foreach (var item in ViewModel.VisibleServiceOrders)
                    item.IsSelected = false;
                return true;
            }
            return base.OnBackButtonPressed();
        }
    }
}
