/*
 * Creates the view model, makes it the binding context for the page's bindings, and reloads the
 * standards each time the page appears.
 */
using DormeTo.Coletor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StandardSelectionPage : ContentPage
	{
		public StandardSelectionViewModel ViewModel { get; set; }

		public StandardSelectionPage()
		{
			InitializeComponent();
			ViewModel = new StandardSelectionViewModel();
			BindingContext = ViewModel;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Runs on every appearance, so returning to the page fetches the list again.
			ViewModel.ExecuteGetStandardsCommand();
		}
	}
}
