/*
 * Sets localized texts, binds a view model built with the resolved navigation service, and on each
 * appearance initializes that view model, then adds a collection view footer.
 */
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DormeTo.Coletor.Views
{
    public partial class SelectInstrumentsPage : ContentPage
    {
        public SelectInstrumentsPage()
        {
            InitializeComponent();

            Title = AppResources.Instruments;

            SearchBar.Placeholder = AppResources.PhSearch;
            BtnFilter.Text = AppResources.BtnFilter;

            var navigationService = DependencyService.Get<INavigationService>();

            BindingContext = new SelectInstrumentsViewModel(navigationService);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The override must return void, so the async work is awaited inside an async void
            // method.
            await OnAppearingAsync();
        }

        private async Task OnAppearingAsync() {
            // Initialization runs on every appearance, not just the first, if the view model
            // implements IInitialize.
            if (BindingContext is IInitialize vm) {
                await vm.InitializeAsync();
            }

            // The null check stops later appearances from replacing the 100-unit spacer footer.
            if (CollectionView.Footer == null) {
                CollectionView.Footer = new BoxView { HeightRequest = 100 };
            }

        }
    }
}
