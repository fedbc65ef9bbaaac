/*
 * Builds a page whose empty-state label shows a localized message, binds it to a view model given
 * the navigation service, and awaits the view model's initialization each time the page appears.
 */
using System.Threading.Tasks;
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectItemPage : ContentPage
    {
        public SelectItemPage()
        {
            InitializeComponent();

            lblEmpty.Text = AppResources.MsgNoItemsToList;

            INavigationService navigationService = DependencyService.Get<INavigationService>();
            BindingContext = new SelectItemViewModel(navigationService);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, not only the first one.
            await OnAppearingAsync();
        }

        private async Task OnAppearingAsync()
        {
            // If the binding context doesn't implement IInitialize, nothing is awaited.
            if (BindingContext is IInitialize initialize)
                await initialize.InitializeAsync();
        }
    }
}
