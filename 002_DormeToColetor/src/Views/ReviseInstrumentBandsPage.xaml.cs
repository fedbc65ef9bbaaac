/*
 * Shows a page for revising a collection's instrument bands, bound to a view model built from that
 * collection, with localized text for the empty state.
 */
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views
{
    public partial class ReviseInstrumentBandsPage : ContentPage
    {
        public ReviseInstrumentBandsViewModel viewModel { get; set; }

        public ReviseInstrumentBandsPage(Collection collection)
        {
            InitializeComponent();

            // The same instance is both the BindingContext and the public viewModel property, so
            // both refer to one object.
            viewModel = new ReviseInstrumentBandsViewModel(collection);
            BindingContext = viewModel;

            LblEmpty.Text = AppResources.NoTablesInCollection;
        }
    }
}
