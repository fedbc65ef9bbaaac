/*
 * Backs the instrument list screen of the current user's unit. InitializeAsync reads the filter
 * choices left in the navigation service, then LoadItems queries the unit's instruments from
 * SQLite and narrows them by sector and collected state into Instruments, which is the base list.
 * Setting SearchText filters that base list into the bound VisibleInstruments without a database
 * query, so any later load replaces the search result. The add button and an item tap open an
 * Android bottom sheet or an action sheet on other platforms, and both routes end in
 * ExecuteAction, which picks the action by its localized label.
 */
using Microsoft.AppCenter.Crashes;
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.Services;
using DormeTo.Coletor.Views;
using DormeTo.Coletor.Views.InstrumentData;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace DormeTo.Coletor.ViewModels
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class InstrumentsViewModel : BaseViewModel, IInitialize
    {
        readonly INavigationService _navigationService;
        /// <summary>
        /// Holds the most recently opened bottom sheet so its tap handler can be unsubscribed when
        /// an item is chosen.
        /// </summary>
        BottomSheetView _bottomSheet;
        /// <summary>
        /// Passed to Instrument.GetInstruments on every load; true for the samples page.
        /// </summary>
        readonly bool _isSample = false;

        /// <summary>
        /// Result of the last LoadItems, replaced by a new list each time; search and
        /// AddNewCollection read from here, not from the database.
        /// </summary>
        public List<Instrument> Instruments { get; set; }
        /// <summary>
        /// What the screen shows: either all of Instruments or the subset matching the current
        /// search.
        /// </summary>
        public ObservableRangeCollection<Instrument> VisibleInstruments { get; set; }

        /// <summary>
        /// The unit's orders and sectors, read once, for the samples page's pickers.
        /// </summary>
        public List<ServiceOrder> ServiceOrders { get; set; }
        public List<Sector> Sectors { get; set; }

        ServiceOrder _selectedServiceOrder;
        public ServiceOrder SelectedServiceOrder
        {
            get => _selectedServiceOrder;
            set => SetProperty(ref _selectedServiceOrder, value);
        }

        Sector _selectedSector;
        public Sector SelectedSector
        {
            get => _selectedSector;
            set => SetProperty(ref _selectedSector, value);
        }

        /// <summary>
        /// Id 1 keeps only instruments with no collections and Id 2 only those with some; any other
        /// Id, such as the 0 set by ExecuteRemoveShow, applies no filter.
        /// </summary>
        ShowInstruments _selectedShow;
        public ShowInstruments SelectedShow
        {
            get => _selectedShow;
            set => SetProperty(ref _selectedShow, value);
        }

        Instrument _selectedItem;
        public Instrument SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }

        string _searchText;
        /// <summary>
        /// Every change reruns the search at once, so typing filters the visible list on each
        /// keystroke.
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set
            {
                SetProperty(ref _searchText, value);
                SearchExecute(value);
            }
        }

        string _emptyMessage;
        public string EmptyMessage
        {
            get => _emptyMessage;
            set => SetProperty(ref _emptyMessage, value);
        }

        public System.Windows.Input.ICommand AddInstrumentCommand { get; private set; }
        public System.Windows.Input.ICommand SelectionChangedCommand { get; private set; }
        public System.Windows.Input.ICommand FilterCommand { get; private set; }
        public System.Windows.Input.ICommand RemoveServiceOrderCommand { get; private set; }
        public System.Windows.Input.ICommand RemoveSectorCommand { get; private set; }
        public System.Windows.Input.ICommand RemoveShowCommand { get; private set; }
        public System.Windows.Input.ICommand AddSampleCommand { get; private set; }
        public System.Windows.Input.ICommand ReadInstrument { get; private set; }

        public InstrumentsViewModel(INavigationService navigationService, bool isSample = false)
        {
            _navigationService = navigationService;
            _isSample = isSample;

            EmptyMessage = AppResources.NoLoadedInstruments;
            VisibleInstruments = new ObservableRangeCollection<Instrument>();

            AddInstrumentCommand = new Command(ExecuteAddInstrumentCommand);
            SelectionChangedCommand = new Command(ExecuteSelectionChangedCommand);
            FilterCommand = new Command(ExecuteFilterCommand);
            RemoveServiceOrderCommand = new Command(ExecuteRemoveServiceOrderCommand);
            RemoveSectorCommand = new Command(ExecuteRemoveSectorCommand);
            RemoveShowCommand = new Command(ExecuteRemoveShow);
            AddSampleCommand = new Command(ExecuteAddSampleCommand);
            ReadInstrument = new Command(async () => await ReadInstrumentAsync());

            Instruments = new List<Instrument>();
            using (var conn = new Database().GetConnection())
            {
                ServiceOrders = ServiceOrder.GetServiceOrders(conn, App.CurrentUser.UnitId);
                Sectors = Sector.GetSectors(conn, App.CurrentUser.UnitId);
            }
            // The first entry of each list is a placeholder with no Identifier that stands for "none
            // selected", as in the filter pages.
            ServiceOrders.Insert(0, new ServiceOrder { Code = AppResources.NoneSelected });
            Sectors.Insert(0, new Sector { Name = AppResources.NoneSelected });
        }

        /// <summary>
        /// Parameters must be read before loading, because LoadItems filters by the selections they
        /// set. Any exception is reported to App Center and not rethrown. Also called again after a
        /// successful QR import to reload the list.
        /// </summary>
        public async Task InitializeAsync()
        {
            try
            {
                IsBusy = true;
                GetParameters();
                await LoadItems();
                IsBusy = false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsBusy = false;
            }
        }

        async Task LoadItems()
        {
            // Runs on the main thread because it replaces the contents of the collection the list
            // view is bound to.
            await Device.InvokeOnMainThreadAsync(() =>
            {
                Instruments.Clear();

                using (var conn = new Database().GetConnection())
                {
                    // The service order identifier is null when no order is selected, which the
                    // query receives as is.
                    Instruments = Instrument.GetInstruments(conn, App.CurrentUser.UnitId, SelectedServiceOrder?.Identifier, _isSample);
                    if (!string.IsNullOrWhiteSpace(SelectedSector?.Identifier))
                        Instruments = Instruments.Where(i => !string.IsNullOrWhiteSpace(i.CurrentSectorIdentifier) && i.CurrentSectorIdentifier == SelectedSector.Identifier).ToList();

                    // The samples page offers no collected / not collected filter.
                    if (SelectedShow != null && !_isSample)
                    {
                        if (SelectedShow.Id == 1) //NÃO COLETADOS
                            Instruments = Instruments.Where(i => i.Collections == 0).ToList();
                        else if (SelectedShow.Id == 2) //COLETADOS
                            Instruments = Instruments.Where(i => i.Collections > 0).ToList();
                    }
                }

                // Marks the ends of the list, which the rows use for their first and last item
                // flags; with three instruments, the first gets IsFirst and the third gets IsLast.
                if (Instruments.Any())
                {
                    Instruments.First().IsFirst = true;
                    Instruments.Last().IsLast = true;
                }

                if (VisibleInstruments.Any())
                    VisibleInstruments.Clear();

                VisibleInstruments.AddRange(Instruments);
                // Raised by hand in addition to the collection's own change events.
                OnPropertyChanged(nameof(VisibleInstruments));
            });
        }

        /// <summary>
        /// Service order and sector keep their current values when their key is absent, but the
        /// show filter falls back to "not collected" (Id 1), so an initialize without that key
        /// resets it. The keys must match those sent by ExecuteFilterCommand.
        /// </summary>
        void GetParameters()
        {
            var navigationParamaters = _navigationService.GetParameters();

            SelectedServiceOrder = navigationParamaters.ContainsKey("$SelectedServiceOrder")
                ? navigationParamaters["$SelectedServiceOrder"] as ServiceOrder
                : SelectedServiceOrder;

            SelectedSector = navigationParamaters.ContainsKey("SelectedSector")
                ? navigationParamaters["SelectedSector"] as Sector
                : SelectedSector;

            SelectedShow = navigationParamaters.ContainsKey("SelectedShowInstruments")
                ? navigationParamaters["SelectedShowInstruments"] as ShowInstruments
                : new ShowInstruments { Id = 1, Name = AppResources.ShowNotColected };

            // Clears the parameters so a later initialize does not read the same filter values
            // again.
            _navigationService.SetParameters(null);
        }

        /// <summary>
        /// Matching is a case-insensitive substring test on Code or on the instrument type name; an
        /// instrument without an InstrumentType never matches by type. Searching "pt" matches code
        /// "PT-01". With no loaded instruments it returns and leaves VisibleInstruments as it is.
        /// </summary>
        void SearchExecute(string search)
        {
            if (!Instruments.Any())
                return;

            List<Instrument> searchResult = new List<Instrument>();

            if (!string.IsNullOrWhiteSpace(search))
            {
                search = search.ToLower();
                searchResult = Instruments.Where(t => t.Code.ToLower().Contains(search) || (t.InstrumentType?.Name.ToLower().Contains(search) ?? false)).ToList();
            }
            else
            {
                // A blank or whitespace search shows the whole base list again.
                searchResult = Instruments;
            }


            Device.BeginInvokeOnMainThread(() =>
            {
                VisibleInstruments.Clear();
                if (searchResult.Any())
                {
                    // Flags from an earlier load or search may sit on items that are no longer at
                    // the ends, so all are cleared first. With A, B, C loaded and only B matching,
                    // B ends up with both IsFirst and IsLast.
                    searchResult.ForEach(item =>
                    {
                        item.IsLast = false;
                        item.IsFirst = false;
                    });

                    searchResult.First().IsFirst = true;
                    searchResult.Last().IsLast = true;

                    VisibleInstruments.AddRange(searchResult);
                }
            });
        }


        async void ExecuteAddInstrumentCommand() => await ShowAddInstrument();

        async void ExecuteSelectionChangedCommand() => await ShowInstrumentOptions();

        /// <summary>
        /// Sends the current selections under the same keys that GetParameters reads, so the filter
        /// page can show and return them.
        /// </summary>
        async void ExecuteFilterCommand()
        {
            var popupUpNavigationParameters = new Dictionary<string, object>
            {
                {"$SelectedServiceOrder", SelectedServiceOrder },
                {"SelectedSector", SelectedSector },
                {"SelectedShowInstruments", SelectedShow }
            };

            await _navigationService.PushAsync(new FilterInstrumentsPage(), popupUpNavigationParameters);
        }

        /// <summary>
        /// Clearing a filter reloads from the database, which also drops any search result on
        /// screen.
        /// </summary>
        async void ExecuteRemoveServiceOrderCommand()
        {
            SelectedServiceOrder = null;
            await LoadItems();
        }

        async void ExecuteRemoveSectorCommand()
        {
            SelectedSector = null;
            await LoadItems();
        }

        async void ExecuteRemoveShow()
        {
            // Id 0 matches neither branch in LoadItems, so all instruments are shown.
            SelectedShow = new ShowInstruments { Id = 0, Name = AppResources.All };
            await LoadItems();
        }


        /// <summary>
        /// Requires at least one service order that is not finalized; otherwise an alert is shown
        /// and no page opens. The new instrument is prefilled with the selected service order and
        /// sector.
        /// </summary>
        async Task AddNewInstrument()
        {
            using (var conn = new Database().GetConnection())
            {
                if (!conn.Table<ServiceOrder>().Any(os => !os.IsFinalized))
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ServiceOrderNeeded, AppResources.Ok);
                    return;
                }
            }

            // The order is attached only when it has an Identifier, and ServiceOrderIdentifier is
            // then copied from whatever was attached.
            Instrument newIntrument = new Instrument
            {
                OrderService = SelectedServiceOrder.Identifier == null ? null : SelectedServiceOrder,
            };
            newIntrument.ServiceOrderIdentifier = newIntrument.OrderService?.Identifier;
            // A sector with a blank Identifier is treated as no sector for both the object and its
            // identifier.
            newIntrument.CurrentSector = string.IsNullOrWhiteSpace(SelectedSector.Identifier) ? null : SelectedSector;
            newIntrument.CurrentSectorIdentifier = string.IsNullOrWhiteSpace(SelectedSector.Identifier) ? null : SelectedSector.Identifier;

            await ((Application.Current.MainPage as MainPage).Detail as NavigationPage).Navigation.PushAsync(new InstrumentDataPage(newIntrument));
        }

        /// <summary>
        /// Same checks and prefilling as AddNewInstrument, but the instrument is flagged IsSample
        /// and opened in the sample data page.
        /// </summary>
        async void ExecuteAddSampleCommand()
        {
            using (var conn = new Database().GetConnection())
            {
                if (!conn.Table<ServiceOrder>().Any(os => !os.IsFinalized))
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ServiceOrderNeeded, AppResources.Ok);
                    return;
                }
            }

            Instrument newIntrument = new Instrument
            {
                IsSample = true,
                OrderService = SelectedServiceOrder.Identifier == null ? null : SelectedServiceOrder,
            };

            newIntrument.ServiceOrderIdentifier = newIntrument.OrderService?.Identifier;
            newIntrument.CurrentSector = string.IsNullOrWhiteSpace(SelectedSector.Identifier) ? null : SelectedSector;
            newIntrument.CurrentSectorIdentifier = string.IsNullOrWhiteSpace(SelectedSector.Identifier) ? null : SelectedSector.Identifier;

            await ((Application.Current.MainPage as MainPage).Detail as NavigationPage).Navigation.PushAsync(new SampleDataPage(newIntrument));
        }

        /// <summary>
        /// Samples and ordinary instruments are edited in different pages, chosen by IsSample.
        /// </summary>
        public async Task EditInstrument(Instrument instrument)
        {
            if (!instrument.IsSample)
                await ((Application.Current.MainPage as MainPage).Detail as NavigationPage).Navigation.PushAsync(new InstrumentDataPage(instrument));
            else
                await ((Application.Current.MainPage as MainPage).Detail as NavigationPage).Navigation.PushAsync(new SampleDataPage(instrument));
        }

        /// <summary>
        /// Opens the instrument data page with a null instrument for registering a new one.
        /// </summary>
        async Task RegisterNewInstrument() => await ((Application.Current.MainPage as MainPage).Detail as NavigationPage).Navigation.PushAsync(new InstrumentDataPage(null));


        /// <summary>
        /// A null scan page leads to an alert asking for the camera and no scan.
        /// </summary>
        async Task ReadInstrumentAsync()
        {
            var scanPage = await QrImportService.GetScanPage();
            if (scanPage == null)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.CameraRequest, "OK");
                return;
            }

            scanPage.OnScanResult += (result) =>
            {
                // Scanning is stopped first so that only the first decoded result is handled.
                scanPage.IsScanning = false;

                Device.InvokeOnMainThreadAsync(async () =>
                {
                    // Closes the scanner and imports the scanned text as instrument identifiers on
                    // the main thread.
                    App.PopAsync();
                    await DownloadInstruments(result.Text);
                });
            };

            await App.PushAsync(scanPage);
        }

        async Task DownloadInstruments(string identifiers)
        {
            // IsBusy guards against a second import starting while one is running.
            if (IsBusy)
                return;

            IsBusy = true;

            // The list is reloaded only when the import reports success.
            if (await Instrument.ImportInstrument(identifiers, null))
                await InitializeAsync();

            IsBusy = false;
        }

        /// <summary>
        /// Looks the identifier up in the loaded Instruments list and returns without a message
        /// when it is not there.
        /// </summary>
        public async Task AddNewCollection(string identifier)
        {
            Instrument currentInstrument = Instruments.FirstOrDefault(i => i.Identifier == identifier);

            if (currentInstrument == null)
                return;

            using (var conn = new Database().GetConnection())
            {
                // Applies when this instrument has a reading that is neither removed nor synced.
                if (conn.Table<Collection>().Any(c => c.InstrumentIdentifier == currentInstrument.Identifier && !c.Removed && !c.IsSynced))
                {
                    // With internet access the user is told to sync first and no new reading
                    // starts; offline, the user is asked whether to continue, and "No" stops here.
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.AsyncedCollection, AppResources.Ok);
                        return;
                    }

                    if (!await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.AsyncedCollections, AppResources.Yes, AppResources.No))
                        return;
                }
            }

            // The new reading is marked finished, dated now and not an assay, and takes its code
            // from Collection.GetNextCode for the user's unit.
            var coleta = new Collection
            {
                Code = Collection.GetNextCode(App.CurrentUser.Unit),
                UnitId = App.CurrentUser.UnitId,
                InstrumentIdentifier = currentInstrument.Identifier,
                Instrument = currentInstrument,
                ServiceOrder = currentInstrument.OrderService,
                ServiceOrderIdentifier = currentInstrument.OrderService?.Identifier,
                Performer = App.CurrentUser,
                PerformerIdentifier = App.CurrentUser.Identifier,
                IsFinished = true,
                Date = DateTime.Now,
                IsAssay = false
            };
            coleta.SetDefaultEnviromentParameters();

            await ((Application.Current.MainPage as MainPage).Detail as NavigationPage).Navigation.PushAsync(new CollectionDataPage(coleta));
        }


        /// <summary>
        /// Both branches offer the same three actions with the same labels, so ExecuteAction
        /// handles either route.
        /// </summary>
        async Task ShowAddInstrument()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                var items = new List<BottomSheetItem>
                {
                    new BottomSheetItem { Icon = "text_search", Name = AppResources.ActionSearchInList },
                    new BottomSheetItem { Icon = "qrcode", Name = AppResources.ActionImportWithQRCode },
                    new BottomSheetItem { Icon = "plus", Name = AppResources.ActionRegisterNew }
                };

                await ShowOptionsBottomSheet(items, AppResources.ActionDownloadInstruments);
            }
            else
            {
                string[] itens = new[] { AppResources.ActionSearchInList, AppResources.ActionImportWithQRCode, AppResources.ActionRegisterNew };
                await ShowOptionsActionSheet(itens, AppResources.ActionDownloadInstruments);
            }
        }

        /// <summary>
        /// Nothing opens when no item is selected; the sheet title is the selected instrument's
        /// formatted code.
        /// </summary>
        async Task ShowInstrumentOptions()
        {
            if (SelectedItem == null)
                return;

            var title = SelectedItem.CodeFormated;
            if (Device.RuntimePlatform == Device.Android)
            {
                var items = new List<BottomSheetItem>
                {
                    new BottomSheetItem { Icon = "ic_table_edit", Name = AppResources.ActionCollection },
                    new BottomSheetItem { Icon = "ic_pencil", Name = AppResources.ActionEditInstrument },
                };

                await ShowOptionsBottomSheet(items, title);
            }
            else
            {
                string[] itens = new[] { AppResources.ActionCollection, AppResources.ActionEditInstrument };
                await ShowOptionsActionSheet(itens, title);
            }
        }


        async Task ShowOptionsActionSheet(string[] options, string title)
        {
            // Cancel or dismissal yields a value that matches no action, so ExecuteAction only
            // clears SelectedItem.
            var responseAction = await Application.Current.MainPage.DisplayActionSheet(title, AppResources.Cancel, null, options);
            ExecuteAction(responseAction);
        }

        async Task ShowOptionsBottomSheet(List<BottomSheetItem> items, string title)
        {
            _bottomSheet = new BottomSheetView(title, items);
            // A handler is attached each time a sheet opens; BottomSheetSelectedItem detaches it
            // on the first tap so handlers do not pile up.
            _bottomSheet.SeletectItem += BottomSheetSelectedItem;

            await Application.Current.MainPage.Navigation.PushPopupAsync(_bottomSheet, true);
        }

        /// <summary>
        /// Unsubscribes before acting, so one sheet can trigger at most one action; a tap with no
        /// item does nothing further.
        /// </summary>
        void BottomSheetSelectedItem(object sender, ItemTappedEventArgs e)
        {
            if (_bottomSheet != null)
                _bottomSheet.SeletectItem -= BottomSheetSelectedItem;

            if (e.Item == null)
                return;

            ExecuteAction((e.Item as BottomSheetItem)?.Name);
        }

        /// <summary>
        /// The choice is matched by comparing its text to the localized resource labels, so labels
        /// shown in the sheets must be exactly these resources. The collection and edit actions
        /// read SelectedItem, which is cleared only after the awaited action returns.
        /// </summary>
        async void ExecuteAction(string action)
        {
            if (action == AppResources.ActionSearchInList)
                await SelectInstrumentsAsync();
            else if (action == AppResources.ActionImportWithQRCode)
                await ReadInstrumentAsync();
            else if (action == AppResources.ActionCollection)
                await AddNewCollection(SelectedItem.Identifier);
            else if (action == AppResources.ActionEditInstrument)
                await EditInstrument(SelectedItem);
            else if (action == AppResources.ActionRegisterNew)
                await RegisterNewInstrument();

            SelectedItem = null;
        }

        /// <summary>
        /// Opens the page for picking instruments from a list through the navigation service.
        /// </summary>
        async Task SelectInstrumentsAsync() => await _navigationService.PushAsync(new SelectInstrumentsPage());
    }
}
