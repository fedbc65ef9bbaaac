/*
 * Binds a new view model to the spinner page and starts its import during construction.
 */
using DormeTo.Coletor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DownloadDataPage : ContentPage
    {
        public DownloadDataPage()
        {
            InitializeComponent();

            // Set before ImportData runs so the label follows this instance's Message.
            BindingContext = new DownloadDataViewModel();

            (BindingContext as DownloadDataViewModel).ImportData();
        }
    }
}
