/*
 * The constructor takes the schedule, titles the page with its name and reuses the call and route
 * commands of a CustomerViewModel built from the visit's customer identifier. The derived flags
 * and the joined phone text drive the page's optional sections. The download command first checks
 * connectivity, then refreshes the token and downloads the service orders and then the standards,
 * each on a background thread, with IsDownloading set around that work.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using Xamarin.Forms;

namespace DormeTo.Coletor.ViewModels
{
    /// <summary>
    /// A visit of the schedule: its data, calling and routing to its customer as the customer's
    /// data does, and the download of the visit's service orders and standards.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ScheduleDetailViewModel : BaseViewModel
    {
        private readonly CustomerViewModel _customer;

        public ScheduleDetailViewModel(Schedule schedule)
        {
            Schedule = schedule;
            PageName = schedule.Name;
            _customer = new CustomerViewModel(schedule.CustomerIdentifier);
            MakeCallCommand = _customer.MakeCallCommand;
            NavigateCommand = _customer.NavigateCommand;
            DownloadDataCommand = new Command(ExecuteDownloadDataCommand);
        }

        public Schedule Schedule { get; }

        public bool HasDescription => !string.IsNullOrWhiteSpace(Schedule.Description);

        public bool HasVehicle => !string.IsNullOrWhiteSpace(Schedule.Vehicle);

        public bool HasContact => Schedule.ContactCustomer != null;

        /// <summary>
        /// Blank numbers are dropped before joining: only a cell and a residential phone gives
        /// "cell / residential", and no contact gives an empty string.
        /// </summary>
        public string ContactPhones => string.Join(" / ", new[] { Schedule.ContactCustomer?.CellPhone, Schedule.ContactCustomer?.CommercialPhone, Schedule.ContactCustomer?.ResidentialPhone }.Where(p => !string.IsNullOrWhiteSpace(p)));

        public string TextDownloadData => AppResources.DownloadData;

        public ICommand MakeCallCommand { get; }

        public ICommand NavigateCommand { get; }

        public ICommand DownloadDataCommand { get; }

        private bool _isDownloading;
        public bool IsDownloading
        {
            get { return _isDownloading; }
            set
            {
                SetProperty(ref _isDownloading, value, nameof(IsDownloading));
                // IsNotDownloading has no setter, so its change is raised here, and it is raised
                // even when the value stays the same.
                OnPropertyChanged(nameof(IsNotDownloading));
            }
        }

        public bool IsNotDownloading => !IsDownloading;

        /// <summary>
        /// Downloads and stores the visit's service orders and standards, as their own downloads do.
        /// </summary>
        private async void ExecuteDownloadDataCommand()
        {
            // Each offline state shows its own alert and stops; any other result goes on to the
            // download.
            var connection = new ApiSync().IsOnline();
            if (connection == EConnection.InternetOffline)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ConnectionProblem, "OK");
                return;
            }
            if (connection == EConnection.ApiOffline)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ApiProblem, "OK");
                return;
            }

            IsDownloading = true;
            // The busy flag is already set, so the page shows progress while the token is checked.
            await App.ValidateToken();
            // Each list is downloaded only when the visit has identifiers for it; a blank string
            // skips that download.
            if (!string.IsNullOrWhiteSpace(Schedule.ServiceOrdersIdentifiers))
                await Task.Run(() => ServiceOrderSelectionViewModel.DownloadServiceOrders(Schedule.ServiceOrdersIdentifiers));
            if (!string.IsNullOrWhiteSpace(Schedule.StandardsIdentifiers))
                await Task.Run(() => StandardSelectionViewModel.DownloadStandards(Schedule.StandardsIdentifiers));
            IsDownloading = false;
        }
    }
}
