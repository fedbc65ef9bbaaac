/*
 * Lets the user confirm a batch of instruments for import by choosing a service order and a target
 * sector, then downloads those instruments and stores them for the user's unit. InitializeAsync
 * reads the dictionary from GetParameters. From it, it takes the customer and the instruments,
 * loads orders and sectors from the local database on its first run only, and resolves the
 * selections from whatever a picker left there. The select commands write the current id, an
 * options type and the candidate list into that dictionary before pushing SelectItemPage, and the
 * next InitializeAsync reads the answer back from the same keys. DownloadAsync checks both
 * selections and connectivity before calling the API and importing the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.Views;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DormeTo.Coletor.ViewModels
{
    public class ConfirmImportInstrumentsViewModel : BaseViewModel, IInitialize
    {
        private readonly INavigationService _navigationService;

        private Customer _customer;
        /// <summary>
        /// Set after the first LoadData, so later InitializeAsync runs, such as coming back from
        /// the picker, keep the lists already loaded instead of querying the database again.
        /// </summary>
        private bool _loaded;
        private ServiceOrder _selectedServiceOrder;
        private Sector _selectedSector;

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

        public List<ServiceOrder> ServiceOrders { get; set; }
        public List<Sector> Sectors { get; set; }

        public ObservableRangeCollection<Instrument> Instruments { get; set; }

        public ICommand SelectServiceOrderCommand { get; private set; }
        public ICommand SelectSectorCommand { get; private set; }
        public ICommand DownloadCommand { get; private set; }

        #region Constructor

        public ConfirmImportInstrumentsViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;

            // Data initialization
            ServiceOrders = new List<ServiceOrder>();
            Sectors = new List<Sector>();
            Instruments = new ObservableRangeCollection<Instrument>();

            // Placeholders carry only the display text and no Identifier, so DownloadAsync's
            // blank-identifier checks refuse them until a real choice replaces them.
            SelectedServiceOrder = new ServiceOrder
            {
                Code = AppResources.NoneSelected
            };

            SelectedSector = new Sector
            {
                Name = AppResources.NoneSelected
            };

            // Commands
            SelectServiceOrderCommand = new Command(ExecuteSelectServiceOrderCommand);

            SelectSectorCommand = new Command(ExecuteSelectSectorCommand);

            DownloadCommand = new Command(ExecuteDownloadCommand);
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// async void lets the parameterless Command delegate start the async work.
        /// </summary>
        private async void ExecuteSelectServiceOrderCommand()
        {
            await SelectServiceOrderAsync();
        }

        private async void ExecuteSelectSectorCommand()
        {
            await SelectSectorAsync();
        }

        private async void ExecuteDownloadCommand()
        {
            await DownloadAsync();
        }

        private async Task SelectServiceOrderAsync()
        {
            // "OptionsType" marks which list the picker's answer belongs to;
            // GetSelectedServiceOrder and GetSelectedSector only accept an id whose type matches
            // their own list.
            Dictionary<string, object> parameters = _navigationService.GetParameters();

            parameters["SelectedItemId"] = SelectedServiceOrder.Identifier;
            parameters["OptionsType"] = "ServiceOrder";
            parameters["ListItems"] = ServiceOrders;

            await _navigationService.PushAsync(new SelectItemPage(), parameters);
        }

        private async Task SelectSectorAsync()
        {
            Dictionary<string, object> parameters = _navigationService.GetParameters();

            parameters["SelectedItemId"] = SelectedSector.Identifier;
            parameters["OptionsType"] = "Sector";
            parameters["ListItems"] = Sectors;

            await _navigationService.PushAsync(new SelectItemPage(), parameters);
        }

        /// <summary>
        /// Order matters: _customer must be set before LoadData, which filters orders by it, and
        /// selections are resolved after the lists are filled because they are looked up there by
        /// identifier. IsBusy stays true meanwhile, so DownloadAsync ignores taps during loading.
        /// </summary>
        public async Task InitializeAsync()
        {
            IsBusy = true;
            Dictionary<string, object> parameters = _navigationService.GetParameters();

            _customer = parameters["SelectedCustomer"] as Customer;

            LoadInstruments(parameters);

            if (!_loaded)
            {
                await LoadData();

                _loaded = true;
            }

            SelectedServiceOrder = GetSelectedServiceOrder(parameters);
            SelectedSector = GetSelectedSector(parameters);

            IsBusy = false;
        }

        /// <summary>
        /// Example: after the sector picker returns, OptionsType is "Sector", identifier stays null
        /// and the current order is returned unchanged. An id missing from ServiceOrders yields
        /// null, which DownloadAsync later rejects.
        /// </summary>
        private ServiceOrder GetSelectedServiceOrder(Dictionary<string, object> parameters)
        {
            string identifier = null;

            if (parameters.ContainsKey("OptionsType") && parameters["OptionsType"].ToString() == "ServiceOrder")
            {
                identifier = parameters["SelectedItemId"]?.ToString();
            }
            else if (!parameters.ContainsKey("OptionsType"))
            {
                // Before either picker has answered, an order handed in by the caller under
                // "$SelectedServiceOrder" is preselected.
                identifier = parameters.ContainsKey("$SelectedServiceOrder") ? (parameters["$SelectedServiceOrder"] as ServiceOrder)?.Identifier : null;
            }

            if (!string.IsNullOrWhiteSpace(identifier))
            {
                return ServiceOrders.FirstOrDefault(so => so.Identifier == identifier);
            }
            else if (SelectedServiceOrder != null)
            {
                return SelectedServiceOrder;
            }
            else
            {
                return new ServiceOrder
                {
                    Code = AppResources.NoneSelected
                };
            }
        }

        /// <summary>
        /// Same resolution as for orders, but with no caller-supplied preselection; any answer that
        /// is not for sectors keeps the current sector.
        /// </summary>
        private Sector GetSelectedSector(Dictionary<string, object> parameters)
        {
            string identifier = null;

            if (parameters.ContainsKey("OptionsType") && parameters["OptionsType"].ToString() == "Sector")
            {
                identifier = parameters["SelectedItemId"]?.ToString();
            }

            if (!string.IsNullOrWhiteSpace(identifier))
            {
                return Sectors.FirstOrDefault(s => s.Identifier == identifier);
            }
            else if (SelectedSector != null)
            {
                return SelectedSector;
            }
            else
            {
                return new Sector
                {
                    Name = AppResources.NoneSelected
                };
            }
        }

        /// <summary>
        /// Runs on a worker thread and clears and refills the existing list instances in place.
        /// Orders are limited to the user's unit and then to the customer from InitializeAsync,
        /// while sectors are limited by unit only.
        /// </summary>
        private async Task LoadData()
        {
            await Task.Run(() =>
            {
                if (ServiceOrders.Any())
                {
                    ServiceOrders.Clear();
                }

                if (Sectors.Any())
                {
                    Sectors.Clear();
                }

                int currentUnitId = App.CurrentUser.UnitId;

                using (var db = new Database().GetConnection())
                {
                    var serviceOrders = ServiceOrder.GetServiceOrders(db, currentUnitId)
                        .Where(os => os.CustomerIdentifier == _customer.Identifier);

                    var sectors = Sector.GetSectors(db, currentUnitId);

                    ServiceOrders.AddRange(serviceOrders);
                    Sectors.AddRange(sectors);                    
                }              
            });
        }

        /// <summary>
        /// Flags are cleared first so objects reused from an earlier pass lose stale marks. For A,
        /// B, C, A becomes first, C last and B neither, and a single instrument gets both flags.
        /// </summary>
        private void LoadInstruments(Dictionary<string, object> parameters)
        {
            var instruments = parameters["SelectedInstruments"] as IEnumerable<Instrument>;

            Instruments.Clear();

            instruments.ForEach(i =>
            {
                i.IsFirst = false;
                i.IsLast = false;
            });

            if (instruments.Any())
            {
                instruments.First().IsFirst = true;
                instruments.Last().IsLast = true;
            }

            Instruments.AddRange(instruments);
        }

        /// <summary>
        /// The IsBusy guard drops taps while loading or while another download runs. The sector is
        /// checked before the order, so at most one alert is shown.
        /// </summary>
        private async Task DownloadAsync()
        {
            if (IsBusy)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(SelectedSector.Identifier))
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.MsgSelectTargetSector, "OK");

                return;
            }

            if (SelectedServiceOrder == null || string.IsNullOrWhiteSpace(SelectedServiceOrder.Identifier))
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.MsgSelectServiceOrder, "OK");

                return;
            }

            IsBusy = true;

            var apiSync = new ApiSync();
            var connection = apiSync.IsOnline();

            if (connection == EConnection.OK)
            {
                try
                {
                    // The instrument identifiers travel to the API as a single value built with
                    // the "::" separator.
                    var identifiers = Instruments.Concat(s => s.Identifier, "::");
                    var serviceOrder = SelectedServiceOrder.Identifier;
                    var sector = SelectedSector.Identifier;

                    // Runs before App.Token is read for the download call.
                    await App.ValidateToken();

                    var instruments = await ApiSync.DownloadInstruments(App.Token, identifiers, serviceOrder, sector);

                    int currentUnitId = App.CurrentUser.UnitId;
                    await Instrument.Import(instruments, currentUnitId);

                    // Goes back to the root only after a successful import; on a connection error
                    // or a failed call the user stays here to retry.
                    await _navigationService.PopToRootAsync();
                }
                catch (Exception ex)
                {
                    // The failure is reported to App Center only, with no alert, and IsBusy is
                    // still reset below.
                    Crashes.TrackError(ex);
                }
            }
            else if (connection == EConnection.InternetOffline)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ConnectionProblem, "OK");
            }
            else if (connection == EConnection.ApiOffline)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ApiProblem, "OK");
            }

            // Reached on every path past the validation checks: success, offline, API offline and
            // caught failures.
            IsBusy = false;
        }

        #endregion Methods
    }
}
