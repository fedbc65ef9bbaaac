/*
 * Displays one table row of a collection, with a localized title and previous/next row labels,
 * through a view model that reloads fields and standards whenever the page appears.
 */
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views.CollectionData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalRegRowDataPage : ContentPage
    {
        public CalRegRowDataViewModel ViewModel { get; set; }
        public CalRegRowDataPage(Model.Collection collection, Model.CalRegTable selectedTable, Model.CalRegRow row)
        {
            InitializeComponent();

            Title = AppResources.Values;

            PreviousPoint.Text = AppResources.LblPreviousRow;
            NextPoint.Text = AppResources.LblNextRow;

            // This must follow InitializeComponent, which assigns the XAML-named stlFields element
            // that the view model receives.
            ViewModel = new CalRegRowDataViewModel(collection, selectedTable, row, stlFields);

            BindingContext = ViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, not only once, so returning to the page reloads its
            // data.
            ViewModel.LoadFields();
            ViewModel.SetHasStandards();
        }
    }
}
