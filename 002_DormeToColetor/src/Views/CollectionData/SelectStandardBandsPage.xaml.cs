/*
 * Page that shows an empty-list label from app resources and binds to a
 * SelectStandardBandsViewModel built from the given collection, table, column list and row list.
 */
using DormeTo.Coletor.Model;
using DormeTo.Coletor.ViewModels;
using System.Collections.Generic;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views.CollectionData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectStandardBandsPage : ContentPage
    {
        /// <summary>
        /// Assigning this after construction does not update BindingContext, which is set only in
        /// the constructor.
        /// </summary>
        public SelectStandardBandsViewModel ViewModel { get; set; }
        public SelectStandardBandsPage(Collection collection,
                                       CalRegTable table,
                                       List<int> columns,
                                       List<int> rows)
        {
            // Must run first; it creates txtEmpty, used on the next line.
            InitializeComponent();

            txtEmpty.Text = DormeTo.Coletor.Resources.AppResources.LblNoStandardToList;

            // Ligar o viewmodel a a view
            ViewModel = new SelectStandardBandsViewModel(collection, table, columns, rows);
            BindingContext = ViewModel;
        }
    }
}
