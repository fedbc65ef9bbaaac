namespace DormeTo.Coletor.Views
{
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ScheduleDetailPage : global::Xamarin.Forms.ContentPage
    {
        public DormeTo.Coletor.ViewModels.ScheduleDetailViewModel ViewModel { get; set; }

        public ScheduleDetailPage(DormeTo.Coletor.Model.Schedule schedule)
        {
            this.InitializeComponent();

            this.ViewModel = new DormeTo.Coletor.ViewModels.ScheduleDetailViewModel(schedule);
            this.BindingContext = this.ViewModel;

            this.lblCustomer.Text = DormeTo.Coletor.Resources.AppResources.Customer;
            this.lblStart.Text = DormeTo.Coletor.Resources.AppResources.StartIn;
            this.lblEnd.Text = DormeTo.Coletor.Resources.AppResources.End;
            this.lblCall.Text = DormeTo.Coletor.Resources.AppResources.Call;
            this.lblRoutes.Text = DormeTo.Coletor.Resources.AppResources.Routes;
            this.lblContact.Text = DormeTo.Coletor.Resources.AppResources.Contact;
            this.lblVehicle.Text = DormeTo.Coletor.Resources.AppResources.Vehicle;
        }
    }
}
