/*
 * Shows the collections list through a CollectionsViewModel built with the INavigationService from
 * DependencyService and used as the binding context. Each time the page appears it awaits the view
 * model's initialization and then adds a 100-unit spacer footer if any collections are visible.
 * The back button is held back until the user confirms closing in a dialog. Confirming sets
 * CanClose and re-runs the back handler, which then closes the app through IAndroidMethods.
 */
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.CustomRenderers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true)]
    public partial class CollectionsPage : ContentPage
    {
        CollectionsViewModel ViewModel { get; set; }

        private bool CanClose { get; set; }

        public CollectionsPage()
        {
            InitializeComponent();
            Title = AppResources.Collections;
            BtnFilter.Text = AppResources.BtnFilter;
            LblEmpty.Text = AppResources.NoCollections;
            LblSyncCollections.Text = AppResources.LblSyncCollections;
            var navigationservice = DependencyService.Get<INavigationService>();
            ViewModel = new CollectionsViewModel(navigationservice);
            BindingContext = ViewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await OnAppearingAsync();
        }

        private async Task OnAppearingAsync()
        {
            if (BindingContext is CollectionsViewModel viewModel)
            {
                await viewModel.InitializeAsync();
                // The null check on Footer adds the spacer only once, even though this runs on
                // every appearance.
                if (viewModel.VisibleCollections.Any() && CollectionView.Footer == null)
                {
                    CollectionView.Footer = new BoxView() { HeightRequest = 100 };
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            if (!CanClose)
            {
                MessageAsync();
                // Returning true consumes the back press, so the page stays while the dialog
                // awaits an answer.
                return true;
            }
            else
            {
                base.OnBackButtonPressed();
                DependencyService.Get<IAndroidMethods>().CloseApp();
                return false;
            }
        }

        private async void MessageAsync()
        {
            var resp = await DisplayAlert(null, AppResources.CloseApp, AppResources.Close, AppResources.Cancel);

            if (resp)
            {
                // Setting the flag first makes the re-entered handler take the closing branch
                // instead of asking again.
                CanClose = true;
                OnBackButtonPressed();
            }
        }
    }
}
