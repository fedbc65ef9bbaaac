/*
 * Shows the open service orders for the current user's unit, either the field set or the internal
 * set chosen at construction, and sends every user action through one options menu. LoadData reads
 * the orders from the local SQLite database and drops finalized ones. It flags the first and last
 * entries and publishes the result. Searching filters that cached list into the bound collection.
 * Tapping an order or the download button opens a bottom sheet on Android and an action sheet on
 * other platforms; both end in ExecuteAction, which dispatches on the label text and reloads the
 * list after changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using DormeTo.Coletor.Abstractions;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.Services;
using DormeTo.Coletor.Views;
using DormeTo.Coletor.Views.InstrumentData;
using Rg.Plugins.Popup.Extensions;
using SQLite;
using Xamarin.Forms;
using ZXing;
using static DormeTo.Coletor.Helpers.Functions;

namespace DormeTo.Coletor.ViewModels
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class ServiceOrdersFilterViewModel : BaseViewModel, IInitialize
    {
        private readonly INavigationService _navigationService;
        /// <summary>
        /// Holds the most recently opened bottom sheet so the tap handler can unsubscribe from it
        /// and read the sheet context stored in its Parameters.
        /// </summary>
        private BottomSheetView _bottomSheet;
        /// <summary>
        /// MessagingCenter message names used by the QR order download; DOWNLOADING is sent with
        /// true when the download starts and false when it ends.
        /// </summary>
        const string DOWNLOADING = "DOWNLOADING";
        const string REFRESH = "REFRESH";
        ServiceOrder _selectItem;
        string _searchText;
        bool _hasNoContent, _hasList, _isRunning;
        int _amount;
        /// <summary>
        /// Bound collection; it is replaced with a new instance instead of being edited, and each
        /// replacement is announced with OnPropertyChanged.
        /// </summary>
        public ObservableCollection<ServiceOrder> ServiceOrderList { get; set; }
        /// <summary>
        /// Unfiltered cache of non-finalized orders from the last load; searches filter this list,
        /// so it has to be loaded before SearchText is set.
        /// </summary>
        public List<ServiceOrder> ListServiceOrders { get; set; }
        /// <summary>
        /// True selects field orders and false selects internal ones; the flag feeds both database
        /// queries and the page title.
        /// </summary>
        bool IsField { get; set; }
        public ICommand DownloadServiceOrderCommand { get; set; }

        /// <summary>
        /// Setting a non-null order opens the per-order menu; the action handlers set it back to
        /// null afterwards, and that null assignment does not reopen the menu.
        /// </summary>
        public ServiceOrder SelectItem
        {
            get => _selectItem;
            set
            {
                SetProperty(ref _selectItem, value);
                if (value != null) ExecuteOptionsCommand(false);
            }
        }

        /// <summary>
        /// The setter runs the filter and does not store the text in _searchText.
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set => SearchExecute(value);
        }

        public bool HasNoContent
        {
            get => _hasNoContent;
            set => SetProperty(ref _hasNoContent, value);
        }

        public bool HasList
        {
            get => _hasList;
            set => SetProperty(ref _hasList, value);
        }

        public bool IsRunning
        {
            get => _isRunning;
            set => SetProperty(ref _isRunning, value);
        }

        public int Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value);
        }

        /// <summary>
        /// The constructor only fetches the count from the database; the list itself is filled
        /// later by InitializeAsync.
        /// </summary>
        public ServiceOrdersFilterViewModel(INavigationService navigationService, bool isField)
        {
            _navigationService = navigationService;
            IsField = isField;
            IsRunning = false;
            DownloadServiceOrderCommand = new Command(ShowDownloadOptions);
            UpdateProps();
            SetPageName();
        }

        /// <summary>
        /// Refreshes Amount with a database count for the current user's unit and the IsField set,
        /// without loading the list.
        /// </summary>
        public void UpdateProps()
        {
            var db = new Database();
            using var connection = db.GetConnection();
            Amount = ServiceOrder.GetServiceOrdersCount(connection, App.CurrentUser.UnitId, IsField);
            OnPropertyChanged(nameof(Amount));
        }


        /// <summary>
        /// Chooses a destination from the order's counts: no samples opens instruments, samples but
        /// no instruments opens samples, and both lets the user pick. For example, TotalSamples 3
        /// with TotalInstruments 0 goes to OpenSampleList. A negative TotalSamples matches no
        /// branch.
        /// </summary>
        void ListInstruments()
        {
            if (SelectItem.TotalSamples == 0)
            {
                (Application.Current.MainPage as MainPage)?.ShowInstruments(SelectItem);
                
            }
            else if(SelectItem.TotalSamples > 0 && SelectItem.TotalInstruments == 0)
            {
                (Application.Current.MainPage as MainPage)?.OpenSampleList(SelectItem);
            }
            else if (SelectItem.TotalSamples > 0 && SelectItem.TotalInstruments > 0)
            {
                // SelectedPage is async void and is not awaited, so the next line clears
                // SelectItem before the user answers; the order is passed in for that reason.
                SelectedPage(SelectItem);
            }

            SelectItem = null;
            
        }

        /// <summary>
        /// Cancel or dismissal matches neither label, so it only clears the selection.
        /// </summary>
        private async void SelectedPage(ServiceOrder so)
        {
            var answer = await Application.Current.MainPage.DisplayActionSheet(AppResources.GoToListOf, AppResources.Cancel, null, AppResources.Instruments, AppResources.Samples);

            if( answer == AppResources.Instruments)
            {
                (Application.Current.MainPage as MainPage)?.ShowInstruments(so);
            }
            else if( answer == AppResources.Samples )
            {
                (Application.Current.MainPage as MainPage)?.OpenSampleList(so);
            }

            SelectItem = null;
        }

        void ShowDownloadOptions()
        {
            ExecuteOptionsCommand(true);
        }

        /// <summary>
        /// Case-insensitive substring match on CodeFormated. For example, "12" keeps every order
        /// whose formatted code contains 12. Blank or null input is treated as empty, so every
        /// order matches.
        /// </summary>
        void SearchExecute(string search)
        {
            // With nothing loaded, the bound list is left unchanged.
            if (!ListServiceOrders.Any()) return;
            if (string.IsNullOrWhiteSpace(search))
            {
                search = "";
            }

            search = search.ToLower();
            var os = ListServiceOrders.Where(so => so.CodeFormated.ToLower().Contains(search))
                                      .ToList();

            if (os.Any())
            {
                // The matches are the same objects held in ListServiceOrders, so flags left by an
                // earlier search are cleared before the new first and last are set.
                os.ForEach(sr =>
                {
                    sr.IsLast = false;
                    sr.IsFirst = false;
                });
                os.First().IsFirst = true;
                os.Last().IsLast = true;
            }
            ServiceOrderList = new ObservableCollection<ServiceOrder>(os);
            OnPropertyChanged(nameof(ServiceOrderList));
        }

        public async Task InitializeAsync()
        {
            await LoadData();
        }

        /// <summary>
        /// Finalized orders are removed in memory after the query, and Amount is then set from what
        /// remains.
        /// </summary>
        async Task LoadData()
        {
            IsRunning = true;
            ServiceOrderList = new ObservableCollection<ServiceOrder>();
            var db = new Database();
            using var cntn = db.GetConnection();
            ListServiceOrders = ServiceOrder.GetServiceOrders(cntn, App.CurrentUser.UnitId, IsField)
                                            .Where(os => !os.IsFinalized)
                                            .ToList();
            // First and Last throw on an empty sequence, hence the check.
            if (ListServiceOrders.Any())
            {
                ListServiceOrders.First().IsFirst = true;
                ListServiceOrders.Last().IsLast = true;
            }
            ServiceOrderList = new ObservableCollection<ServiceOrder>(ListServiceOrders);
            OnPropertyChanged(nameof(ServiceOrderList));
            Amount = ListServiceOrders.Count();
            IsRunning = false;
            SetPageName();
        }

        private void SetPageName()
        {
            PageName = IsField ? AppResources.External : AppResources.Internal;
        }

        /// <summary>
        /// Asks for confirmation, then marks records instead of deleting them. Each instrument of
        /// the order gets Removed = true and the order gets IsFinalized = true, so the reload that
        /// follows leaves the order out of the list. Declining only clears the selection.
        /// </summary>
        async Task RemoveServiceOrder()
        {
            if (!await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.SetServiceOrderFinished, AppResources.Remove, AppResources.Cancel))
            {
                SelectItem = null;
                return;
            }
            var database = new Database();
            using (var conn = database.GetConnection())
            {
                // Finds the bound-list instance whose Identifier matches the selection and updates
                // that one.
                var so = ServiceOrderList.First(x => x.Identifier == SelectItem.Identifier);
                var instruments = conn.Table<Instrument>().Where(x => x.ServiceOrderIdentifier == so.Identifier).ToList();
                foreach (var i in instruments)
                {
                    i.Removed = true;
                    conn.Update(i);
                }
                so.IsFinalized = true;
                conn.Update(so);
            }
            this.SelectItem = null;
            await LoadData();
        }

        /// <summary>
        /// Opens customer details as a popup keyed by the selected order's CustomerIdentifier.
        /// </summary>
        async Task ViewCustomerData()
        {
            await Application.Current.MainPage.Navigation.PushPopupAsync(new CustomerDataPage(SelectItem.CustomerIdentifier));
            SelectItem = null;
        }

        /// <summary>
        /// Checks connectivity before opening the order selection page. InternetOffline and
        /// ApiOffline each show their own alert, and only OK navigates.
        /// </summary>
        async Task ExecuteAddServiceOrders()
        {
            switch (new ApiSync().IsOnline())
            {
                case Enums.EConnection.InternetOffline:
                    await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ServiceUnavailable, "OK");
                    break;
                case Enums.EConnection.ApiOffline:
                    await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ApiProblem, "OK");
                    break;
                case Enums.EConnection.OK:
                    await (Application.Current.MainPage as MainPage).Detail.Navigation.PushAsync(new ServiceOrderSelectionPage());
                    break;
            }
        }

        #region Import Instruments
        /// <summary>
        /// Sends the selected order's Identifier under the key ServiceOrder, both through
        /// SetParameters and with the page push.
        /// </summary>
        private async Task AddInstrumentAsync()
        {
            var parameters = new Dictionary<string, object>()
            {
                { "ServiceOrder" , SelectItem.Identifier }
            };
            _navigationService.SetParameters(parameters);
            await _navigationService.PushAsync(new InstrumentDataPage(null), parameters);
        }

        /// <summary>
        /// Offers the same three labels on both platforms in the Instrument context, so
        /// search-in-list and QR import reach the instrument import paths in ExecuteAction instead
        /// of the order download paths.
        /// </summary>
        private async Task ShowAddInstrumentOptions()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                var items = new List<BottomSheetItem>()
                {
                    new BottomSheetItem {Icon = "text_search", Name = AppResources.ActionSearchInList},
                    new BottomSheetItem {Icon = "qrcode", Name = AppResources.ActionImportWithQRCode},
                    new BottomSheetItem {Icon = "plus", Name = AppResources.ActionRegisterNew }
                };
                await ShowOptionsBottomSheet(items, AppResources.ActionDownloadInstruments, ESheetContext.Instrument);
            }
            else
            {
                await ShowOptionsActionSheet(new string[] { AppResources.ActionSearchInList, AppResources.ActionImportWithQRCode, AppResources.ActionRegisterNew },
                                             AppResources.ActionDownloadInstruments,
                                             ESheetContext.Instrument);
            }
        }

        /// <summary>
        /// Passes the selected order and its customer to the instrument selection page under the
        /// keys shown.
        /// </summary>
        async Task ImportInstrumentsAsync()
        {
            var parameters = new Dictionary<string, object>()
            {
                { "SelectedCustomer", SelectItem.Customer },
                { "$SelectedServiceOrder", SelectItem }
            };
            await _navigationService.PushAsync(new SelectInstrumentsPage(), parameters);
        }

        async Task ImportInstrumentsQrInstrumentsAsync()
        {
            await ExecuteReadInstrumentAsync();
        }
        #endregion

        /// <summary>
        /// A missing scan page shows the camera request alert. On a result, scanning stops, the
        /// scanner is popped on the main thread and DownloadServiceOrders gets the scanned text.
        /// Exceptions here are logged to App Center Crashes and not rethrown.
        /// </summary>
        async Task ExecuteReadServiceOrdersAsync()
        {
            try
            {
                var scanPage = await QrImportService.GetScanPage();

                if (scanPage == null)
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.CameraRequest, "OK");
                    return;
                }

                scanPage.OnScanResult += (result) =>
                {
                    scanPage.IsScanning = false;

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        App.PopAsync();
                        DownloadServiceOrders(result.Text);
                    });

                };

                await App.PushAsync(scanPage);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// The IsRunning check drops a second scan that arrives while a download is still in
        /// progress. The DOWNLOADING messages tell other views when the work starts and ends,
        /// REFRESH asks them to recount their orders, and this tab lists the new ones.
        /// </summary>
        async void DownloadServiceOrders(string identifiers)
        {
            if (IsRunning) return;
            IsRunning = true;
            MessagingCenter.Send(this, DOWNLOADING, true);
            try
            {
                await App.ValidateToken();
                // The static download runs on a background thread through Task.Run. Failures there
                // or in token validation are logged, and the finishing steps below still run.
                await Task.Run(() => ServiceOrderSelectionViewModel.DownloadServiceOrders(identifiers));
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            // These messages come after the try/catch, so they are sent whether the download
            // succeeded or failed.
            MessagingCenter.Send(this, DOWNLOADING, false);
            MessagingCenter.Send<BaseViewModel, bool>(this, REFRESH, true);
            await LoadData();
            IsRunning = false;
        }


        /// <summary>
        /// Unlike the order scan, a missing scan page returns without an alert. On a result,
        /// scanning stops and the instrument import runs on the main thread after the scanner is
        /// popped.
        /// </summary>
        async Task ExecuteReadInstrumentAsync()
        {
            var scanPage = await QrImportService.GetScanPage();
            if (scanPage == null)
            {
                return;
            }

            scanPage.OnScanResult += (result) =>
            {
                scanPage.IsScanning = false;
                Device.InvokeOnMainThreadAsync(async () =>
                {
                    App.PopAsync();
                    await DownloadInstruments(result.Text);
                });
            };

            await App.PushAsync(scanPage);
        }

        /// <summary>
        /// Reloads the list only when ImportInstrument reports success.
        /// </summary>
        private async Task DownloadInstruments(string identifiers)
        {
            if (await Instrument.ImportInstrument(identifiers))
                await LoadData();
        }

        /// <summary>
        /// tapButton true means the download button: it offers search-in-list and QR import for
        /// service orders. False means an order was tapped: it offers view instruments, add
        /// instruments, customer data and remove, titled with the order's code. The show calls are
        /// not awaited, so this method returns once the menu has started.
        /// </summary>
        void ExecuteOptionsCommand(bool tapButton)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                var items = new List<BottomSheetItem>();

                if (tapButton)
                {

                    items.Add(new BottomSheetItem { Icon = "text_search", Name = AppResources.ActionSearchInList });
                    items.Add(new BottomSheetItem { Icon = "qrcode", Name = AppResources.ActionImportWithQRCode });
                    ShowOptionsBottomSheet(items, AppResources.ActionDownloadServiceOrder, ESheetContext.ServiceOrder);
                }
                else
                {
                    items.Add(new BottomSheetItem { Icon = "scale", Name = AppResources.ActionViewInstruments });
                    items.Add(new BottomSheetItem { Icon = "playlist_plus", Name = AppResources.ActionAddInstruments });
                    items.Add(new BottomSheetItem { Icon = "account_tie", Name = AppResources.ActionClientData });
                    items.Add(new BottomSheetItem { Icon = "delete", Name = AppResources.ActionRemoveOs });

                    ShowOptionsBottomSheet(items, SelectItem.CodeFormated, ESheetContext.ServiceOrder);
                }
            }
            else
            {
                if (tapButton)
                {
                    ShowOptionsActionSheet(new string[] { AppResources.ActionSearchInList, AppResources.ActionImportWithQRCode }, AppResources.ActionDownloadServiceOrder, ESheetContext.ServiceOrder);
                }
                else
                {
                    ShowOptionsActionSheet(new string[] { AppResources.ActionViewInstruments, AppResources.ActionAddInstruments, AppResources.ActionClientData, AppResources.ActionRemoveOs }, SelectItem.CodeFormated, ESheetContext.ServiceOrder);
                }
            }
        }

        /// <summary>
        /// DisplayActionSheet returns the cancel label when Cancel is pressed; that label matches
        /// no action, so ExecuteAction only clears SelectItem.
        /// </summary>
        private async Task ShowOptionsActionSheet(string[] options, string title, ESheetContext context)
        {
            var action = await Application.Current.MainPage.DisplayActionSheet(title, AppResources.Cancel, null, options);

            ExecuteAction(action, context);
        }

        /// <summary>
        /// The context is stored in the sheet's Parameters so the tap handler knows whether the
        /// shared labels refer to orders or to instruments.
        /// </summary>
        private async Task ShowOptionsBottomSheet(List<BottomSheetItem> items, string title, ESheetContext context)
        {
            _bottomSheet = new BottomSheetView(title, items);
            _bottomSheet.SeletectItem += BottomSheetSelectedItem;
            _bottomSheet.Parameters = new Dictionary<string, object>()
            {
                { "SelectedSheetContext", context }
            };
            await Application.Current.MainPage.Navigation.PushPopupAsync(_bottomSheet);
        }

        /// <summary>
        /// Unsubscribes from the current sheet before acting. A null item returns without
        /// dispatching or clearing SelectItem.
        /// </summary>
        void BottomSheetSelectedItem(object sender, ItemTappedEventArgs e)
        {
            if (_bottomSheet != null)
                _bottomSheet.SeletectItem -= BottomSheetSelectedItem;

            if (e.Item == null) return;

            var context = (ESheetContext)_bottomSheet.Parameters["SelectedSheetContext"];

            ExecuteAction((e.Item as BottomSheetItem)?.Name, context);
        }

        /// <summary>
        /// Compares the chosen text with localized resource strings. ActionSearchInList and
        /// ActionImportWithQRCode appear in both menus, so the context picks between the order path
        /// and the instrument path. Any unmatched text, including cancel, only clears SelectItem.
        /// </summary>
        async void ExecuteAction(string action, ESheetContext context)
        {
            if (action == AppResources.ActionViewInstruments)
            {
                ListInstruments();
            }
            else if (action == AppResources.ActionClientData)
            {
                await ViewCustomerData();
            }
            else if (action == AppResources.ActionRemoveOs)
            {
                await RemoveServiceOrder();
            }
            else if (action == AppResources.ActionSearchInList)
            {
                if (context == ESheetContext.ServiceOrder)
                    await ExecuteAddServiceOrders();
                else await ImportInstrumentsAsync();
            }
            else if (action == AppResources.ActionImportWithQRCode)
            {
                if (context == ESheetContext.ServiceOrder)
                    await ExecuteReadServiceOrdersAsync();
                else await ImportInstrumentsQrInstrumentsAsync();
            }
            else if (action == AppResources.ActionAddInstruments)
            {
                await ShowAddInstrumentOptions();
            }
            else if (action == AppResources.ActionRegisterNew)
            {
                await AddInstrumentAsync();
            }
            else SelectItem = null;
        }
    }
}
