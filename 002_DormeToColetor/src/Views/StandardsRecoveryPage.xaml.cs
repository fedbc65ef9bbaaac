/*
 * Builds the page's controls, creates a view model, fills the txtEmpty label from app resources,
 * then binds the page to that view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DormeTo.Coletor.Views;
using DormeTo.Coletor.ViewModels;


namespace DormeTo.Coletor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StandardsRecoveryPage : ContentPage
    {
        public StandardsRecoveryViewModel ViewModel { get; set; }

        public StandardsRecoveryPage()
        {
            InitializeComponent();

            ViewModel = new StandardsRecoveryViewModel();

            txtEmpty.Text = DormeTo.Coletor.Resources.AppResources.NoRecoverStandards;

            // Set after the view model is created, so bindings declared in the XAML resolve
            // against this instance rather than a null context.
            BindingContext = ViewModel;
        }
    }
}
