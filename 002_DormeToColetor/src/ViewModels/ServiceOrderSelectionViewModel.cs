/*
 * Loads service orders from the API, shows a searchable copy of them, and on confirmation stores
 * the selected orders and their related records in the local database.
 * ExecuteGetServiceOrdersCommand fills ServiceOrders and then replaces VisibleServiceOrders with a
 * copy of it. Each assignment of SearchText filters ServiceOrders into VisibleServiceOrders and
 * moves the IsFirst/IsLast flags to the new ends. ExecuteConfirmCommand checks connectivity and
 * runs DownloadServiceOrders for the selection on a background task. It then sends REFRESH and
 * closes the page. DownloadServiceOrders writes parent records before the rows that point to them,
 * and finishes with one update that recomputes every order's totals.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DormeTo.Coletor.ViewModels
{
    /// <summary>
    /// Preserve with AllMembers keeps the linker from removing members that are reached only
    /// through bindings or reflection.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ServiceOrderSelectionViewModel : BaseViewModel
    {
        /// <summary>
        /// Message name sent through MessagingCenter with a BaseViewModel sender and a bool
        /// argument, and subscribers must use those same types to receive it.
        /// </summary>
        public const string REFRESH = "REFRESH";

        /// <summary>
        /// All three collections start empty rather than null, so SearchExecute and the selection
        /// cast work before the first load.
        /// </summary>
        public ServiceOrderSelectionViewModel()
        {
            GetServiceOrdersCommand = new Command(ExecuteGetServiceOrdersCommand);
            ConfirmCommand = new Command(ExecuteConfirmCommand);

            ServiceOrders = new List<ServiceOrder>();
            VisibleServiceOrders = new ObservableCollection<ServiceOrder>();
            SelectedItems = new ObservableCollection<object>();
        }

        /// <summary>
        /// Public, so it can be called directly as well as through GetServiceOrdersCommand.
        /// </summary>
        public async void ExecuteGetServiceOrdersCommand()
        {
            IsBusy = true;

            using (new Database().GetConnection())
            {
                await App.ValidateToken();
                var token = App.Token;

                try
                {
                    // The old list is emptied first, so if the API call below throws,
                    // ServiceOrders stays empty and a search returns without changing the view.
                    ServiceOrders.Clear();

                    // Passes null identifiers, while DownloadServiceOrders passes the joined
                    // selection.
                    ServiceOrders = await ApiSync.GetServiceOrders(token, null);

                    if (ServiceOrders != null)
                    {
                        if (ServiceOrders.Any())
                        {
                            // Marks the two ends of the list; with a single order, that order gets
                            // both flags.
                            ServiceOrders.First().IsFirst = true;
                            ServiceOrders.Last().IsLast = true;
                        }

                        // VisibleServiceOrders is an auto-property without change notification, so
                        // replacing it needs the explicit OnPropertyChanged call that follows.
                        VisibleServiceOrders = new ObservableCollection<ServiceOrder>(ServiceOrders);
                        OnPropertyChanged(nameof(VisibleServiceOrders));
                    }
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.Attention, ex.Message, "OK");
                }
            }

            // Runs after the catch as well, so a failed load does not leave the page busy.
            IsBusy = false;
        }

        private async void ExecuteConfirmCommand()
        {
            IsBusy = true;

            var connection = new ApiSync().IsOnline();

            // Cast is lazy and is evaluated at Any and again when the identifiers are joined; it
            // needs every selected item to be a ServiceOrder.
            var selecteds = SelectedItems.Cast<ServiceOrder>();

            // Connectivity decides first: offline gives the connection or API message whatever the
            // selection, and online with nothing selected gives the selection message.
            if (selecteds.Any() && connection == EConnection.OK)
            {
                // The whole selection becomes one string, so a single API request covers all
                // chosen orders.
                var identifiers = selecteds.Concat(s => s.Identifier, "::");

                try
                {
                    await App.ValidateToken();

                    // Task.Run keeps the database writes off the UI thread, and awaiting it brings
                    // any exception back to the catch below.
                    await Task.Run(() => DownloadServiceOrders(identifiers));
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    await Application.Current.MainPage.DisplayAlert(AppResources.Attention, ex.Message, "OK");
                    // Busy is cleared before the early return, which skips REFRESH, analytics and
                    // navigation, so the page stays open and the user can retry.
                    IsBusy = false;
                    return;
                }

                // Sent only after the download succeeded, with false as its argument.
                MessagingCenter.Send<BaseViewModel, bool>(this, REFRESH, false);

                try
                {
                    // USER holds the hash code of the identifier, not the identifier itself.
                    var properties = new Dictionary<string, string>
                    {
                        { "USER", App.CurrentUser.Identifier.GetHashCode().ToString() },
                        { "PLATFORM", Device.Idiom == TargetIdiom.Tablet ? "TABLET" : "PHONE" },
                        { "VERSION", DeviceInfo.VersionString },
                        { "MODEL", DeviceInfo.Manufacturer + " - " + DeviceInfo.Model },
                        { "DATA", DateTimeOffset.Now.ToString() }
                    };

                    Analytics.TrackEvent("USER-PLATFORM-USE", properties);
                }
                catch (Exception ex)
                {
                    // An analytics failure is only recorded, and the page is still closed.
                    Crashes.TrackError(ex);
                }
                
                // Assumes the main page is a MainPage and pops its Detail navigation stack,
                // returning to the previous page.
                await (Application.Current.MainPage as MainPage).Detail.Navigation.PopAsync();
            }
            else if (connection == EConnection.OK)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.SelectionProblem, "OK");
            }
            else if (connection == EConnection.InternetOffline)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ConnectionProblem, "OK");
            }
            else if (connection == EConnection.ApiOffline)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ApiProblem, "OK");
            }

            IsBusy = false;
        }

        private ObservableCollection<object> _selectedItems;

        public ICommand GetServiceOrdersCommand { get; set; }
        public ICommand ConfirmCommand { get; set; }
        /// <summary>
        /// Always replaced as a whole, followed by a manual OnPropertyChanged, because this
        /// property raises nothing by itself.
        /// </summary>
        public ObservableCollection<ServiceOrder> VisibleServiceOrders { get; set; }
        public List<ServiceOrder> ServiceOrders { get; set; }
        public ObservableCollection<object> SelectedItems
        {
            get => _selectedItems;
            set => SetProperty(ref _selectedItems, value);
        }

        private string _searchText;

        /// <summary>
        /// Each assignment runs the filter at once, with no delay between keystrokes.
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

        private void SearchExecute(string search)
        {
            // Before any orders are loaded, searching changes nothing.
            if (!ServiceOrders.Any())
            {
                return;
            }

            List<ServiceOrder> searchResult = new List<ServiceOrder>();

            if (!string.IsNullOrWhiteSpace(search))
            {
                search = search.ToLower();
                // Case-insensitive substring match on Code or customer name; for example, "ab"
                // matches code "XAB-1".
                searchResult = ServiceOrders.Where(t => t.Code.ToLower().Contains(search) || t.Customer.Name.ToLower().Contains(search)).ToList();
            }
            else
            {
                // A blank search shows the full list again by reusing the ServiceOrders instance.
                searchResult = ServiceOrders;
            }

            // The bound collection and the flags are changed on the main thread, whichever thread
            // set SearchText.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Old ends lose their flags first because the same objects may land in the middle
                // later; with A,B,C, a search matching only B clears A and C and gives B both
                // flags, and clearing the search clears B and flags A and C again.
                if (VisibleServiceOrders.Any())
                {
                    VisibleServiceOrders.First().IsFirst = false;
                    VisibleServiceOrders.Last().IsLast = false;
                }
                
                VisibleServiceOrders.Clear();

                // With no match, the existing collection stays cleared, and Clear already notifies
                // the view, so no property change is raised.
                if (searchResult.Any())
                {
                    searchResult.First().IsFirst = true;
                    searchResult.Last().IsLast = true;

                    VisibleServiceOrders = new ObservableCollection<ServiceOrder>(searchResult);
                    OnPropertyChanged(nameof(VisibleServiceOrders));
                }
            });
        }

        /// <summary>
        /// Downloads the orders with these identifiers (joined by "::") with their customers, sectors
        /// and instruments, and stores them; the schedule's visits download theirs the same way.
        /// </summary>
        public static async Task DownloadServiceOrders(string identifiers)
        {
            var serviceOrders = await ApiSync.GetServiceOrders(App.Token, identifiers);
            // Every customer, order, instrument and related row is stamped with the current user's
            // unit.
            var unitId = App.CurrentUser.UnitId;

            // A null response leaves the local database untouched.
            if (serviceOrders != null)
            {
                using (var conn = new Database().GetConnection())
                {
                    foreach (var s in serviceOrders)
                    {
                        s.UnitId = unitId;
                        // Rows store identifiers, so foreign keys are copied from the nested
                        // objects before saving.
                        s.CustomerIdentifier = s.Customer.Identifier;
                        s.Customer.UnitId = unitId;

                        // Referenced records are written before the rows that point to them:
                        // customer before order, and type, model and sectors before instrument.
                        conn.InsertOrReplace(s.Customer);

                        conn.InsertOrReplace(s);

                        foreach (var i in s.Instruments)
                        {
                            i.UnitId = unitId;
                            i.ServiceOrderIdentifier = s.Identifier;
                            // InstrumentType and Customer are read without a null check, while
                            // model, sectors, supplier and collect places are optional.
                            i.InstrumentTypeIdentifier = i.InstrumentType.Identifier;
                            i.InstrumentType.UnitId = unitId;

                            conn.InsertOrReplace(i.InstrumentType);

                            if (i.InstrumentModel != null)
                            {
                                i.InstrumentModelIdentifier = i.InstrumentModel.Identifier;
                                i.InstrumentModel.InstrumentTypeIdentifier = i.InstrumentType.Identifier;

                                conn.InsertOrReplace(i.InstrumentModel);
                            }
                            else
                            {
                                // Clearing the identifier stops a replaced row from keeping a link
                                // to a model the server no longer sends.
                                i.InstrumentModelIdentifier = null;
                            }

                            i.CustomerIdentifier = i.Customer.Identifier;
                            i.Customer.UnitId = unitId;

                            if (i.CurrentSector != null)
                            {
                                i.CurrentSectorIdentifier = i.CurrentSector?.Identifier;
                                i.CurrentSector.UnitId = unitId;

                                conn.InsertOrReplace(i.CurrentSector);
                            }
                            else
                            {
                                i.CurrentSectorIdentifier = null;
                            }

                            // Without the sector object, a CustomerSectorIdentifier that is set is
                            // kept; the order's CustomerSectors below store the sectors.
                            if (i.CustomerSector != null)
                            {
                                i.CustomerSectorIdentifier = i.CustomerSector.Identifier;

                                conn.InsertOrReplace(i.CustomerSector);
                            }
                            else if (string.IsNullOrWhiteSpace(i.CustomerSectorIdentifier))
                            {
                                i.CustomerSectorIdentifier = null;
                            }

                            if (i.Supplier != null)
                            {
                                i.SupplierIdentifier = i.Supplier.Identifier;
                                i.Supplier.UnitId = unitId;

                                conn.InsertOrReplace(i.Supplier);
                            }
                            else
                            {
                                i.SupplierIdentifier = null;
                            }

                            // The order's customer was already saved above, so only a different
                            // instrument customer is written here.
                            if (i.Customer.Identifier != s.Customer.Identifier)
                            {
                                conn.InsertOrReplace(i.Customer);
                            }

                            // For collect places, a missing object leaves the received identifier
                            // as it is.
                            if (i.CollectPlaceNeighborhood != null)
                            {
                                i.CollectPlaceNeighborhoodIdentifier = i.CollectPlaceNeighborhood.Identifier;

                                conn.InsertOrReplace(i.CollectPlaceNeighborhood);
                            }

                            if (i.CollectPlaceCity != null)
                            {
                                i.CollectPlaceCityIdentifier = i.CollectPlaceCity.Identifier;

                                conn.InsertOrReplace(i.CollectPlaceCity);
                            }

                            if (i.CollectPlaceState != null)
                            {
                                i.CollectPlaceStateIdentifier = i.CollectPlaceState.Identifier;

                                conn.InsertOrReplace(i.CollectPlaceState);
                            }

                            conn.InsertOrReplace(i);

                            foreach (var ib in i.InstrumentBands)
                            {
                                ib.InstrumentIdentifier = i.Identifier;
                                ib.MeasurementUnitIdentifier = ib.MeasurementUnit.Identifier;

                                conn.InsertOrReplace(ib.MeasurementUnit);
                                conn.InsertOrReplace(ib);

                                // References are deleted before being re-inserted, so ones dropped
                                // on the server disappear locally; InsertOrReplace alone would
                                // keep them, and a null References list leaves the band with none.
                                conn.Execute($"delete from instruments_bands_references where {nameof(InstrumentBandReference.InstrumentBandIdentifier)}=?", ib.Identifier);

                                if (ib.References != null)
                                {
                                    foreach (var r in ib.References)
                                    {
                                        r.InstrumentBandIdentifier = ib.Identifier;
                                        conn.InsertOrReplace(r);
                                    }
                                }
                            }

                            // Table name comes from the type name, Field giving "fields"; the
                            // instrument's fields are replaced as a set by deleting on
                            // FkIdentifier and inserting all of them.
                            conn.Execute($"delete from {nameof(Field).ToLower()}s where {nameof(Field.FkIdentifier)}=?", i.Identifier);
                            conn.InsertAll(i.Fields);
                        }

                        if (s.CustomerSectors != null)
                        {
                            foreach (var cs in s.CustomerSectors)
                            {
                                conn.InsertOrReplace(cs);
                            }
                        }
                    }

                    // Recomputes totals for every row in service_orders, not only the downloaded
                    // ones, counting instruments not marked removed and splitting them by
                    // IsSample; three instruments with one removed and one sample give
                    // TotalInstruments 1 and TotalSamples 1.
                    var updateTotalsQuery = $"update service_orders set {nameof(ServiceOrder.TotalInstruments)}=(select count(i.{nameof(Instrument.Identifier)}) from {nameof(Instrument).ToLower()}s i where i.{nameof(Instrument.Removed)}=0 and i.{nameof(Instrument.ServiceOrderIdentifier)}=service_orders.{nameof(ServiceOrder.Identifier)} and i.{nameof(Instrument.IsSample)}=0),\n" +
                        $"                                                                   {nameof(ServiceOrder.TotalSamples)}=(select count(i.{nameof(Instrument.Identifier)}) from {nameof(Instrument).ToLower()}s i where i.{nameof(Instrument.Removed)}=0 and i.{nameof(Instrument.ServiceOrderIdentifier)}=service_orders.{nameof(ServiceOrder.Identifier)} and i.{nameof(Instrument.IsSample)}=1)";

                    conn.Execute(updateTotalsQuery);
                }
            }
        }
    }
}
