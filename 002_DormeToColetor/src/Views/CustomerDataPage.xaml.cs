/*
 * Popup for one customer that sets two labels from localized resources and binds to a view model
 * built from the given identifier.
 */
using DormeTo.Coletor.CustomRenderers;
using DormeTo.Coletor.Resources;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerDataPage : PopupPage
    {
		public CustomerDataPage (string identifier)
		{
			InitializeComponent ();
            // The named labels exist only after InitializeComponent runs.
            LblCall.Text = AppResources.LblMakeCall;
            LblRoutes.Text = AppResources.LblTraceRoute;
            this.BindingContext = new ViewModels.CustomerViewModel(identifier);
        }
	}
}
