/*
 * Fills two layouts with parameter fields, one for the whole collection and one for the table
 * picked in the picker, by handing each list to the view model's LoadParameters. SetViewModel must
 * come first, since both load methods return early while ViewModel is null. Each picker change
 * reloads the table fields.
 */
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views.CollectionData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParametersTabPage : ContentPage
    {
        /// <summary>
        /// Set by SetViewModel, which also makes it the binding context; stays null until then.
        /// </summary>
        public CollectionDataViewModel ViewModel { get; set; }

        public ParametersTabPage()
        {
            InitializeComponent();

            Title = AppResources.Parameters;

            lblCollectionParameter.Text = AppResources.CollectionParameters;
            lblTableParameter.Text = AppResources.TableParameters;

            lblTables.Text = AppResources.Tables;
            lblSelectTable.Text = AppResources.NoTablesSelected;

            // The handler ignores its arguments and reads the selected table from the view model
            // instead.
            picTable.SelectedIndexChanged += (s, e) =>
            {
                LoadTableParameters();
            };
        }

        public void SetViewModel(CollectionDataViewModel viewModel)
        {
            ViewModel = viewModel;
            BindingContext = viewModel;
        }

        public void LoadCollectionParameters()
        {
            // A missing or empty collection parameter list returns early, leaving
            // stlCollectionParameter as it is.
            if (ViewModel is null || ViewModel.Collection.Parameters is null || ViewModel.Collection.Parameters.Count == 0)
                return;

            ViewModel.LoadParameters(ViewModel.Collection.Parameters, stlCollectionParameter);
        }

        public void LoadTableParameters()
        {
            if (ViewModel is null || ViewModel.Collection.SelectedTable is null || ViewModel.Collection.SelectedTable.Parameters is null || ViewModel.Collection.SelectedTable.Parameters.Count == 0)
            {
                // The previous table's fields go, so none stays shown for a table without them.
                stlTableParameter.Children.Clear();
                return;
            }

            ViewModel.LoadParameters(ViewModel.Collection.SelectedTable.Parameters, stlTableParameter);
        }
    }
}
