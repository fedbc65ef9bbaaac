/*
 * Builds the content area from the slide-out menu's list selection: choosing an item creates a new
 * navigation page from the item's type and closes the menu. ShowInstruments stores parameters with
 * the navigation service and then selects the instruments item, so the handler opens it.
 * OpenSampleList selects the samples item, then replaces the handler's page with one built from
 * the given order.
 */
using System.Collections.Generic;
using System.Linq;
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using DormeTo.Coletor.Views;
using Xamarin.Forms;

namespace DormeTo.Coletor
{
    public partial class MainPage : MasterDetailPage
    {
        public MainViewModel ViewModel { get; set; }

        public MainPage()
        {
            InitializeComponent();

            ViewModel = new MainViewModel();
            BindingContext = ViewModel;

            MasterBehavior = MasterBehavior.Popover;

            // The handler is attached first so that preselecting the first item opens a section at
            // startup; an empty item list makes that indexing throw.
            masterPage.ListView.ItemSelected += OnItemSelected;

            masterPage.ListView.SelectedItem = masterPage.ViewModel.Items[0];
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is MasterPageItem item)
            {
                Detail = new NavigationPage((Page)System.Activator.CreateInstance(item.TargetType));
                IsPresented = false;
            }
        }

        public void ShowInstruments(ServiceOrder serviceOrder)
        {
            // Matched by localized title; with no match, nothing happens.
            var instruments = masterPage.ViewModel.Items.FirstOrDefault(m => m.Title == AppResources.Instruments);

            if (instruments != null)
            {
                // The parameters are set before the selection that opens the page.
                DependencyService.Get<INavigationService>().SetParameters(new Dictionary<string, object>
                {
                    { "$SelectedServiceOrder", serviceOrder },
                    { "SelectedSector", null }
                });

                masterPage.ListView.SelectedItem = instruments;
            }
        }

        public void OpenSampleList(ServiceOrder os)
        {
            var samples = masterPage.ViewModel.Items.FirstOrDefault(m => m.Title == AppResources.Samples);
            if (samples != null)
            {
                masterPage.ListView.SelectedItem = samples;

                Detail = new NavigationPage(new SamplesPage(os));
                IsPresented = false;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
