/*
 * Builds an error-report page whose title, message label and send button take localized text,
 * bound to a fresh ReportErrorViewModel.
 */
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportErrorPage : ContentPage
    {
        public ReportErrorPage()
        {
            // Must run first, because MessageLabel and SendButton are null until the XAML is
            // loaded.
            InitializeComponent();

            Title = AppResources.Report;
            MessageLabel.Text = AppResources.Message;
            SendButton.Text = AppResources.Send;
            BindingContext = new ReportErrorViewModel();
        }
    }
}
