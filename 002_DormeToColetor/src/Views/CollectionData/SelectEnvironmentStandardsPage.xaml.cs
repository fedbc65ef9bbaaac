/*
 * Shows a list backed by a view model built from the given type string; the view model is bound to
 * the page, and its items are reloaded each time the page appears.
 */
using DormeTo.Coletor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Console = System.Diagnostics.Debug;

namespace DormeTo.Coletor.Views.CollectionData
{
    public partial class SelectEnvironmentStandardsPage : ContentPage
    {
        SelectEnvironmentStandardsViewModel ViewModel;
        public SelectEnvironmentStandardsPage(string type)
        {
            InitializeComponent();
            // Sets the empty-state label from localized resources.
            LabelEmpty.Text = DormeTo.Coletor.Resources.AppResources.NoBands;
            this.ViewModel = new SelectEnvironmentStandardsViewModel(type);
            this.BindingContext = this.ViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, not just the first, so returning to the page refreshes the
            // list.
            ViewModel.LoadItemsCommand.Execute(null);
        }
    }
}
