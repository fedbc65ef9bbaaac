/*
 * Tab page for selected tables whose constructor fills its labels and button from localized
 * resources, while SetViewModel hands it the view model its XAML bindings read.
 */
using DormeTo.Coletor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views.CollectionData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TablesTabPage : ContentPage
	{
		public TablesTabPage ()
		{
			// Must run first, since it creates BtnSelect and the labels used below.
			InitializeComponent ();
			Title = DormeTo.Coletor.Resources.AppResources.Tables;
			BtnSelect.Text = DormeTo.Coletor.Resources.AppResources.AddTables;
			LblEmpty.Text = DormeTo.Coletor.Resources.AppResources.NoTablesSelected;
			LblTableSelect.Text = DormeTo.Coletor.Resources.AppResources.SelectedTables;
		}

		public void SetViewModel(CollectionDataViewModel viewModel)
		{
			// Until this is called, this code sets no binding source.
			BindingContext = viewModel;
		}
	}
}
