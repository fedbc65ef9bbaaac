/*
 * Backs a screen for filtering instruments by service order, sector and collected state. The
 * constructor seeds the service order and sector lists with a placeholder item carrying only the
 * NoneSelected text, and selects it. InitializeAsync reads the current user's unit data from the
 * database off the UI thread, appends it on the main thread, and then restores the selections
 * passed in the navigation parameters. Applying pops the page with the three choices, sending null
 * for a placeholder, under the same keys SetSelectedFilters reads.
 */
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DormeTo.Coletor.ViewModels
{
    /// <summary>
    /// Option for the collected-state picker. Id 0, 1 and 2 stand for All, ShowNotColected and
    /// ShowColected, and selections are matched by Id rather than by reference.
    /// </summary>
    public class ShowInstruments
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<ShowInstruments> GetOptions()
        {
            // Builds new instances on each call, so options from two calls are never the same
            // objects.
            return new List<ShowInstruments>()
            {
                new ShowInstruments{ Id = 0, Name = AppResources.All },
                new ShowInstruments{ Id = 1, Name = AppResources.ShowNotColected },
                new ShowInstruments{ Id = 2, Name = AppResources.ShowColected }
            };
        }
    }

    public class FilterInstrumentsViewModel : BaseViewModel, IInitialize
    {
        private readonly INavigationService _navigationService;
        private ServiceOrder _selectedServiceOrder;
        private Sector _selectedSector;
        private ShowInstruments _selectedShow;
        public ObservableCollection<ServiceOrder> ServiceOrders { get; set; }
        public ObservableCollection<Sector> Sectors { get; set; }
        public ObservableCollection<ShowInstruments> OptionsShow { get; set; }

        public ServiceOrder SelectedServiceOrder
        {
            get => _selectedServiceOrder;
            set => SetProperty(ref _selectedServiceOrder, value);
        }

        public Sector SelectedSector
        {
            get => _selectedSector;
            set => SetProperty(ref _selectedSector, value);
        }

        public ShowInstruments SelectedShow
        {
            get => _selectedShow;
            set => SetProperty(ref _selectedShow, value);
        }

        public ICommand ApplyFilterCommand { get; private set; }
        public ICommand ClearFiltersCommand { get; private set; }

        public FilterInstrumentsViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
            // The placeholders have no Identifier, which is how apply tells them apart from a
            // loaded item.
            ServiceOrders = new ObservableCollection<ServiceOrder> { new ServiceOrder { Code = AppResources.NoneSelected } };
            Sectors = new ObservableCollection<Sector> { new Sector { Name = AppResources.NoneSelected } };
            OptionsShow = new ObservableCollection<ShowInstruments>(new ShowInstruments().GetOptions());

            SelectedServiceOrder = ServiceOrders.First();
            SelectedSector = Sectors.First();

            ApplyFilterCommand = new Command(ExecuteApplyFilterCommand);
            ClearFiltersCommand = new Command(ExecuteClearFiltersCommand);
        }

        public async Task InitializeAsync()
        {
            IsBusy = true;

            // Database reads run on a worker thread, and the observable lists are touched only
            // inside InvokeOnMainThreadAsync.
            await Task.Run(async () =>
            {
                var user = App.CurrentUser;

                using (var conn = new Database().GetConnection())
                {
                    var serviceOrders = ServiceOrder.GetServiceOrders(conn, user.UnitId);
                    var sectors = Sector.GetSectors(conn, user.UnitId);

                    // Awaited, so SetSelectedFilters runs once the loaded items are in the lists.
                    await Device.InvokeOnMainThreadAsync(() =>
                    {
                        // Items are appended after the placeholder, so it stays at index 0 for the
                        // First() calls.
                        serviceOrders.ForEach(so => ServiceOrders.Add(so));
                        sectors.ForEach(s => Sectors.Add(s));
                    });
                }
            });

            SetSelectedFilters();

            IsBusy = false;
        }

        async void ExecuteApplyFilterCommand()
        {
            var parameters = new Dictionary<string, object>
            {
                { "$SelectedServiceOrder", string.IsNullOrWhiteSpace(SelectedServiceOrder.Identifier) ? null : SelectedServiceOrder },
                { nameof(SelectedSector), string.IsNullOrWhiteSpace(SelectedSector.Identifier) ? null : SelectedSector },
                { "SelectedShowInstruments", SelectedShow }
            };

            await _navigationService.PopAsync(parameters);
        }

        void ExecuteClearFiltersCommand()
        {
            SelectedServiceOrder = ServiceOrders.First();
            SelectedSector = Sectors.First();
            // Resets the collected-state picker to Id 1, ShowNotColected, not to All.
            SelectedShow = OptionsShow.FirstOrDefault(os => os.Id == 1);
        }

        void SetSelectedFilters()
        {
            var parameters = _navigationService.GetParameters();

            // A missing key or a value of another type gives null, and that selection is then left
            // as it is.
            var serviceOrder = parameters.ContainsKey("$SelectedServiceOrder") ? parameters["$SelectedServiceOrder"] as ServiceOrder : null;
            var sector = parameters.ContainsKey(nameof(SelectedSector)) ? parameters[nameof(SelectedSector)] as Sector : null;
            var show = parameters.ContainsKey("SelectedShowInstruments") ? parameters["SelectedShowInstruments"] as ShowInstruments : null;

            // When no loaded item has the incoming Identifier, the placeholder is selected.
            if (serviceOrder != null)
                SelectedServiceOrder = ServiceOrders.FirstOrDefault(so => so.Identifier == serviceOrder.Identifier) ?? ServiceOrders.First();

            if (sector != null)
                SelectedSector = Sectors.FirstOrDefault(so => so.Identifier == sector.Identifier) ?? Sectors.First();

            if (show != null)
                SelectedShow = OptionsShow.FirstOrDefault(os => os.Id == show.Id);

        }
    }
}
