/*
 * Edits one Instrument on a tabbed page whose three tabs all share a single
 * InstrumentDataViewModel. The view model can switch tabs by sending a "CHANGE_TAB" message with
 * an index. The back button is intercepted until the user confirms discarding changes; CanClose
 * then lets a second pass close the page.
 */
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views.InstrumentData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstrumentDataPage : TabbedPage
    {
        private InstrumentDataViewModel viewModel;

        public InstrumentDataViewModel ViewModel
        {
            get { return viewModel; }
            set { viewModel = value; }
        }

        public bool CanClose { get; set; }

        public InstrumentDataPage(Instrument instrument)
        {
            InitializeComponent();

            INavigationService navigation = DependencyService.Get<INavigationService>();

            ViewModel = new InstrumentDataViewModel(instrument, navigation);
            BindingContext = ViewModel;

            Title = AppResources.InstrumentData;

            // Each child page gets the same view model, so all three tabs read and edit one shared
            // state.
            Children[0].BindingContext = ViewModel;
            Children[1].BindingContext = ViewModel;
            Children[2].BindingContext = ViewModel;

            // Only this page's own view model switches its tabs.
            MessagingCenter.Subscribe<InstrumentDataViewModel, int>(this,
                "CHANGE_TAB",
                (sender, tabIndex) =>
                {
                    // Indexes 0 and 1 select those tabs; any other value, including a negative
                    // one, selects the third.
                    if (tabIndex == 0)
                        this.CurrentPage = this.Children[0];
                    else if (tabIndex == 1)
                        this.CurrentPage = this.Children[1];
                    else
                        this.CurrentPage = this.Children[2];
                }, ViewModel);

            // Starting false makes the first back press always ask for confirmation.
            CanClose = false;
        }

        private async void MessageAsync()
        {
            bool isOk = await DisplayAlert(null, AppResources.DiscardChanges, AppResources.Discard, AppResources.Cancel);

            if (!isOk)
                return;

            // This is set before calling OnBackButtonPressed again, so that call takes the closing
            // branch instead of prompting again.
            CanClose = true;

            OnBackButtonPressed();
        }

        protected override bool OnBackButtonPressed()
        {
            if (CanClose != true)
            {
                MessageAsync();

                // Returning true consumes the back press, so the page stays open while the alert
                // is pending.
                return true;
            }
            else
            {
                base.OnBackButtonPressed();

                App.PopAsync();

                return false;
            }
        }
    }
}
