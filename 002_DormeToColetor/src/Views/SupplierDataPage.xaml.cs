/*
 * Builds the supplier data page, binds it to a new view model and fills its title and field labels
 * from AppResources strings.
 */
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SupplierDataPage : ContentPage
    {
        SupplierDataViewModel ViewModel;

        public SupplierDataPage()
        {
            // This must run first, so lblName and lblCnpj exist before their text is set.
            InitializeComponent();

            Title = AppResources.SupplierData;

            ViewModel = new SupplierDataViewModel();
            BindingContext = ViewModel;

            lblName.Text = AppResources.Name;
            lblCnpj.Text = AppResources.Cnpj;
        }
    }
}
