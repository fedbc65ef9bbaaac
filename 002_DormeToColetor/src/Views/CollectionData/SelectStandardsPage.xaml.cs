/*
 * Xamarin.Forms page whose constructor builds a SelectStandardViewModel from the collection,
 * table, column list and rows and binds to it; the view model loads each time the page appears.
 */
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using System.Collections.Generic;
using Xamarin.Forms;

namespace DormeTo.Coletor.Views.CollectionData 
{

    public partial class SelectStandardsPage : ContentPage
    {

        public SelectStandardViewModel ViewModel { get; set; }

        public SelectStandardsPage(Collection collection, CalRegTable table, List<int> columns, List<CalRegRow> rows)
        {
            InitializeComponent();

            txtEmpty.Text = AppResources.LblNoStandardToList;

            ViewModel = new SelectStandardViewModel(collection, table, columns, rows);

            // Set after InitializeComponent so XAML bindings resolve against this view model.
            BindingContext = ViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // OnAppearing runs on every return to the page, so Load repeats each time.
            ViewModel.Load();
        }

    }
}
