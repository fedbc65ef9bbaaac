/*
 * Lists samples through an InstrumentsViewModel, filtered by service order and sector. Changing
 * either picker, an "UPDATE" message from the sample or collection editor, and every appearance
 * all reload the list through InitializeAsync. Back does not leave the page: it asks for
 * confirmation and then sends the app to the background through IAndroidMethods.
 */
using System;
using System.Linq;
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.Controls;
using DormeTo.Coletor.CustomRenderers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public partial class SamplesPage : ContentPage
    {
        public InstrumentsViewModel ViewModel { get; set; }

        /// <summary>
        /// Becomes true once the user confirms closing and stays true, so later back presses close
        /// without asking.
        /// </summary>
        public bool CanClose { get; private set; } = false;

        public SamplesPage() : this(null)
        {
        }

        /// <summary>
        /// A serviceOrder given (an order's "Samples") is the order the list opens on.
        /// </summary>
        public SamplesPage(ServiceOrder serviceOrder = null)
        {
            InitializeComponent();
            Title = AppResources.Samples;

            var navigationService = DependencyService.Get<INavigationService>();
            ViewModel = new InstrumentsViewModel(navigationService, true);
            BindingContext = ViewModel;
            // Preselects the matching order from the view model's list, or none when no order is
            // given or it is not listed.
            ViewModel.SelectedServiceOrder = ViewModel.ServiceOrders.FirstOrDefault(so => so.Identifier == serviceOrder?.Identifier);
            // First() needs at least one sector in the list, or the constructor throws.
            ViewModel.SelectedSector = ViewModel.Sectors.First();
            SampleList.ItemTapped += SampleList_ItemTapped;
            lblNoContent.Text = AppResources.NoLoadedSamples;

            // Each picker change starts a reload without awaiting it.
            PicOs.SelectedIndexChanged += (s, e) =>
            {
                ViewModel.InitializeAsync();
            };

            PicSectors.SelectedIndexChanged += (s, e) =>
            {
                ViewModel.InitializeAsync();
            };

            btnAddInstrument.Text = AppResources.AddSample;

            MessagingCenter.Subscribe<SampleDataViewModel>(this, "UPDATE", (sender) =>
            {
                ViewModel.InitializeAsync();
            });

            MessagingCenter.Subscribe<CollectionDataViewModel>(this, "UPDATE", (sender) =>
            {
                ViewModel.InitializeAsync();
            });
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await ViewModel.InitializeAsync();
        }

        /// <summary>
        /// Clearing the selection lets the same row be tapped again.
        /// </summary>
        private void SampleList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            SampleList.SelectedItem = null;
        }

        private async void BtnNewCollectionOnClicked(object sender, EventArgs e)
        {
            // The button's CommandParameter holds the identifier the view model uses to start a
            // new collection.
            await ViewModel.AddNewCollection((sender as ImageButton).CommandParameter.ToString());
        }

        private async void BtnEditItemClicked(object sender, EventArgs e)
        {
            // Takes the instrument whose Identifier equals the button's CommandParameter; First
            // throws if none matches.
            var selectedItem = ViewModel.Instruments.Select(x => x).Where(x => x.Identifier == (sender as ImageButton).CommandParameter.ToString()).First();
            await ViewModel.EditInstrument(selectedItem);
        }

        /// <summary>
        /// Without confirmation, the prompt is shown and true is returned so the page stays. After
        /// the user confirms, MessageAsync sets CanClose and calls this again, which runs the base
        /// handler, sends the app home and returns false.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (!this.CanClose)
            {
                MessageAsync();

                return true;
            }

            base.OnBackButtonPressed();

            DependencyService.Get<IAndroidMethods>().CloseApp();

            return false;
        }


        private async void MessageAsync()
        {
            var message = await this.DisplayAlert(null,
                        AppResources.CloseApp,
                       AppResources.Close, AppResources.Cancel);

            if (message)
            {
                this.CanClose = true;
                this.OnBackButtonPressed();
            }
        }
    }
}
