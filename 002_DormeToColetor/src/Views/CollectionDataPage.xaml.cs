/*
 * Shows one collection's data as tabs, building a single view model from the collection and
 * handing it to every tab so they share its state. The parameters tab is dropped when there are no
 * parameters; otherwise it loads collection and table parameters. Back navigation is held until
 * the user confirms discarding changes, after which events are unsubscribed and the page pops.
 */
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CollectionDataPage : TabbedPage
    {
        /// <summary>
        /// Starts false, so a back press only opens the discard dialog until the user confirms.
        /// </summary>
        public bool CanClose { get; set; }
        public CollectionDataViewModel ViewModel { get; set; }

        public CollectionDataPage(Collection collection)
        {
            InitializeComponent();
            Title = AppResources.CollectionData;
            ViewModel = new CollectionDataViewModel(collection);
            BindingContext = ViewModel;

            tabGeneralData.SetViewModel(ViewModel);
            tabEnvironment.SetViewModel(ViewModel);
            tabTables.SetViewModel(ViewModel);
            tabParameters.SetViewModel(ViewModel);
            tabValues.SetViewModel(ViewModel);

            CanClose = false;
            // A null list and an empty list are treated alike: the tab is removed rather than
            // shown empty.
            if (ViewModel.Parameters == null || 
                ViewModel.Parameters.Count == 0)
			{
                Children.Remove(tabParameters);
            }
            else
			{
                tabParameters.LoadCollectionParameters();
                tabParameters.LoadTableParameters();
            }
        }

		protected override async void OnAppearing()
        {
            base.OnAppearing();
            await OnAppearingAsync();
        }

        private async Task OnAppearingAsync()
        {
            // Skips initialization while the view model is busy, so reappearing mid-load does not
            // start a second one.
            if (ViewModel.IsBusy)
                return;

            await ViewModel.InitializeAsync();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (((CollectionDataViewModel)BindingContext).isSave)
                (BindingContext as CollectionDataViewModel)?.UnsubscribeEvents();
        }

        protected override bool OnBackButtonPressed()
        {
            if (CanClose == false)
			{
                MessageAsync();
                // Returning true consumes the back press, keeping the page while the dialog is
                // open.
                return true;
			}
            else
			{
                base.OnBackButtonPressed();
                App.PopAsync();
                return false;
			}
        }

        private async void MessageAsync()
		{
            var result = await DisplayAlert(null,
                AppResources.DiscardChanges,
                AppResources.Discard,
                AppResources.Cancel);

            // DisplayAlert returns false for the Cancel button, leaving the page open and CanClose
            // false.
            if (result == false)
                return;

            // Setting CanClose before calling OnBackButtonPressed again makes that call take the
            // closing branch instead of reopening the dialog.
            CanClose = true;
            (BindingContext as CollectionDataViewModel)?.UnsubscribeEvents();
            OnBackButtonPressed();
        }
    }
}
