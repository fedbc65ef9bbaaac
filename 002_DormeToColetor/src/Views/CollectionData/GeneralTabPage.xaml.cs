/*
 * Code-behind for the general-data tab; its XAML bindings resolve only after SetViewModel supplies
 * the context.
 */
using DormeTo.Coletor.ViewModels;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views.CollectionData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GeneralTabPage
    {
        public GeneralTabPage()
        {
            InitializeComponent();
        }

        public void SetViewModel(CollectionDataViewModel viewModel)
        {
            // Every XAML binding and tap command reads from this object.
            BindingContext = viewModel;
        }
    }
}
