/*
 * Builds the side-menu header and items for a user: a short name label, role and unit names, and
 * page entries whose set depends on the current unit's features. Logout is delegated to
 * MainViewModel's static logout.
 */
using System.Collections.ObjectModel;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DormeTo.Coletor.ViewModels
{
    [Preserve(AllMembers = true)]
    public class MasterViewModel : BaseViewModel
    {
        private string _userName;
        public string UserName { get => _userName; set => SetProperty(ref _userName, value, nameof(UserName)); }
        private string _roleName;
        public string RoleName { get => _roleName; set => SetProperty(ref _roleName, value, nameof(RoleName)); }
        private string _unitName;
        public string UnitName { get => _unitName; set => SetProperty(ref _unitName, value, nameof(UnitName)); }

        public User User { get; set; }
        public Command Loggout { get; set; }

        public ObservableCollection<MasterPageItem> Items { get; set; }

        public MasterViewModel(User user)
        {
            User = user;
            // Only the first space-separated word of Name is shown, so Name "Ana Maria" with Login
            // "ana" gives "Ana [ana]". Name, Role and Unit must be non-null or the constructor
            // throws.
            UserName = $"{user.Name.Split(' ')[0]} [{user.Login}]";
            RoleName = user.Role.Name;
            UnitName = user.Unit.Name;
            Loggout = new Command(ExecuteLoggoutCommand);
            Items = new ObservableCollection<MasterPageItem>();
            LoadItems();
        }

        private void ExecuteLoggoutCommand()
        {
            MainViewModel.ExecuteLogoutCommand();
        }

        private void LoadItems()
        {
            Items.Add(new MasterPageItem { Title = AppResources.ServiceOrders, IconSource = "ic_clipboard_check", TargetType = typeof(ServiceOrdersPage) });

            // The feature flags come from App.CurrentUser, not from the user passed in, so
            // App.CurrentUser must be set before construction. Instruments is listed only with
            // calibration and Samples only with assay; the other four entries are always added, in
            // this order.
            if (App.CurrentUser.Unit.HasCalibration)
            {
                Items.Add(new MasterPageItem { Title = AppResources.Instruments, IconSource = "ic_scale", TargetType = typeof(InstrumentsPage) });
            }

            if (App.CurrentUser.Unit.HasAssay)
            {
                Items.Add(new MasterPageItem { Title = AppResources.Samples, IconSource = "ic_flask_outline", TargetType = typeof(SamplesPage) });
            }

            Items.Add(new MasterPageItem { Title = AppResources.Standards, IconSource = "ic_weight", TargetType = typeof(StandardsPage) });
            Items.Add(new MasterPageItem { Title = AppResources.Collections, IconSource = "ic_file_document", TargetType = typeof(CollectionsPage) });
            Items.Add(new MasterPageItem { Title = AppResources.ScheduledServices, IconSource = "ic_calendar_clock", TargetType = typeof(SchedulePage) });
        }

    }
}
