/*
 * Shows a searchable list of tables for a collection and its instrument parameters, with localized
 * labels and a show-all button. The constructor binds a view model built from both arguments, and
 * each appearance initializes that view model asynchronously.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views.CollectionData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectCalRegTablePage : ContentPage
    {
        public SelectCalRegTablePage(Collection collection, ObservableCollection<InstrumentTypeParameter> parameters)
        {
            InitializeComponent();

            this.Title = AppResources.Tables;

            BindingContext = new SelectCalRegTableViewModel(collection, parameters);

            LblEmpty.Text = AppResources.NoTablesAvailable;

            lblShowEPR.Text = AppResources.MsgSelectTablesEpr;

            // Android gets the button text upper-cased; other platforms keep the resource text
            // unchanged.
            btnShowAll.Text =
                Device.RuntimePlatform == "Android" ?
                AppResources.ShowAll.ToUpper() :
                AppResources.ShowAll;

            SrcTables.Placeholder = AppResources.Search;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, not only the first.
            await OnAppearingAsync();
        }

        async Task OnAppearingAsync()
        {
            // A binding context without IInitialize is skipped.
            if (BindingContext is IInitialize vm)
                await vm.InitializeAsync();
        }
    }
}
