/*
 * Loads the layout first, then sets a view model built from the row and table as the binding
 * source.
 */
using DormeTo.Coletor.Model;
using DormeTo.Coletor.ViewModels;
using Xamarin.Forms;

namespace DormeTo.Coletor.Views.CollectionData
{
    public partial class ReferenceValuePage : ContentPage
    {
        public ReferenceValuePage(CalRegRow row, CalRegTable table)
        {
            InitializeComponent();
            // Set after the layout loads, so the layout's bindings resolve against this view
            // model.
            BindingContext = new ReferenceValueViewModel(row, table);
        }
    }
}
