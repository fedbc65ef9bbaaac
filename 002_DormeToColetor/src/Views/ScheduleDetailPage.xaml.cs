/*
 * Shows one visit of the schedule: the page builds a ScheduleDetailViewModel, makes it the binding
 * context and fills the fixed captions from the app's resource texts.
 */
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScheduleDetailPage : ContentPage
    {
        public ScheduleDetailViewModel ViewModel { get; set; }

        public ScheduleDetailPage(Schedule schedule)
        {
            InitializeComponent();

            ViewModel = new ScheduleDetailViewModel(schedule);
            BindingContext = ViewModel;

            // These captions are set once in code, so they keep the culture in effect when the
            // page was built.
            lblCustomer.Text = AppResources.Customer;
            lblStart.Text = AppResources.StartIn;
            lblEnd.Text = AppResources.End;
            lblCall.Text = AppResources.Call;
            lblRoutes.Text = AppResources.Routes;
            lblContact.Text = AppResources.Contact;
            lblVehicle.Text = AppResources.Vehicle;
        }
    }
}
