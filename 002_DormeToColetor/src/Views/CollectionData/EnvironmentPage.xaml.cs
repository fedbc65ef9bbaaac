/*
 * Code-behind for a Xamarin.Forms page: the constructor loads its XAML, and SetViewModel later
 * points the page's bindings at the caller's shared CollectionDataViewModel.
 */
using DormeTo.Coletor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DormeTo.Coletor.Helpers;

namespace DormeTo.Coletor.Views.CollectionData
{
    public partial class EnvironmentPage : ContentPage
    {
        public EnvironmentPage()
        {
            InitializeComponent();
        }

        public void SetViewModel(CollectionDataViewModel viewModel)
        {
            // Setting BindingContext re-evaluates the page's bindings against this view model.
            BindingContext = viewModel;
        }
    }
}
