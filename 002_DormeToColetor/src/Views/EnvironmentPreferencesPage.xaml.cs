/*
 * Edits environment preferences through one view model, exposed as ViewModel and used as the
 * binding context; leaving the page drops its event subscriptions only after a save.
 */
using DormeTo.Coletor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views
{
    public partial class EnvironmentPreferencesPage : ContentPage
    {
        public EnvironmentPreferencesViewModel ViewModel { get; set; }
        public EnvironmentPreferencesPage()
        {
            InitializeComponent();

            ViewModel = new EnvironmentPreferencesViewModel();
            BindingContext = ViewModel;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Leaving without a save keeps the subscriptions; this reads BindingContext, not the
            // ViewModel property.
            if (((EnvironmentPreferencesViewModel)BindingContext).isSave)
                ((EnvironmentPreferencesViewModel)BindingContext)?.UnsubscribeEvents();
        }
    }
}
