/*
 * Stores instrument rows (SQLite "instruments") with their type, model, customer, service order,
 * sectors, supplier, bands, extra fields and collection place. Most of these are held in memory
 * and linked by stored identifier strings. GetInstruments loads a unit's instruments or samples in
 * bulk and joins the related rows in memory, while GetBands loads one instrument's bands with
 * their measurement units. ImportInstrument gets instruments from the sync API or from the caller
 * and passes them to Import. Import writes each instrument with its related rows, replaces its
 * band references and fields, and then recounts instruments and samples on every service order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;
using System.Threading.Tasks;
using SQLite;
using Newtonsoft.Json;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.ObjectModel;

namespace DormeTo.Coletor.Model
{
    [Table("instruments")]
    [Preserve(AllMembers = true)]
    public partial class Instrument : Base
    {
        private ServiceOrder _orderService;
        private Sector _currentSector;
        private Supplier _supplier;
        private CustomerSector _customerSector;
        private InstrumentType _instrumentType;
        private InstrumentModel _instrumentModel;
        private int _collections;
        private int _collectionSync;
        private DateTime? _collectDate;
        private bool _isFirst;
        private bool _isLast;

        /// <summary>
        /// Fields and bands start as empty lists, so a new instrument can be looped over, as Import
        /// does with its bands, before anything is loaded.
        /// </summary>
        public Instrument()
        {
            Fields = new List<Field>();
            InstrumentBands = new ObservableRangeCollection<InstrumentBand>();
        }

        public string Code { get; set; }
        public string SerialNumber { get; set; }
        public int UnitId { get; set; }
        public int CalibrationFrequencyMonths { get; set; }
        [Ignore]
        public Unit Unit { get; set; }
        public string CustomerIdentifier { get; set; }
        [Ignore]
        public Customer Customer { get; set; }
        public string ServiceOrderIdentifier { get; set; }

        [Ignore]
        public ServiceOrder OrderService
        {
            get => _orderService;
            set => SetProperty(ref _orderService, value);
        }

        public string CurrentSectorIdentifier { get; set; }

        [Ignore]
        public Sector CurrentSector
        {
            get => _currentSector;
            set => SetProperty(ref _currentSector, value);
        }

        public string SupplierIdentifier { get; set; }

        [Ignore]
        public Supplier Supplier
        {
            get => _supplier;
            set => SetProperty(ref _supplier, value);
        }
        [Ignore]
        public CustomerSector CustomerSector
        {
            get => _customerSector;
            set => SetProperty(ref _customerSector, value);
        }
        public string CustomerSectorIdentifier { get; set; }
        [Ignore]
        public ObservableRangeCollection<InstrumentBand> InstrumentBands { get; set; }
        public string InstrumentTypeIdentifier { get; set; }
        [Ignore]
        public InstrumentType InstrumentType
        {
            get => _instrumentType;
            set => SetProperty(ref _instrumentType, value);
        }
        public string InstrumentModelIdentifier { get; set; }
        [Ignore]
        public InstrumentModel InstrumentModel
        {
            get => _instrumentModel;
            set => SetProperty(ref _instrumentModel, value);
        }

        [Ignore]
        public List<Field> Fields { get; set; }
        public bool IsChanged { get; set; }
        public bool IsSample { get; set; }

        /// <summary>
        /// Empty with no bands or a null list, the band's FullName with one band, and the count
        /// followed by the Bands text with more; three bands give "3 " followed by that text.
        /// Samples loaded by GetInstruments have a null list and show an empty text.
        /// </summary>
        [Ignore]
        public string BandsFormated => InstrumentBands == null || InstrumentBands.Count == 0 ? ""
            : InstrumentBands.Count == 1 ? InstrumentBands[0].FullName : InstrumentBands.Count + " " + AppResources.Bands;

        /// <summary>
        /// Just the code until InstrumentType is loaded, then "code • type name".
        /// </summary>
        [Ignore]
        public string CodeFormated => InstrumentType != null ? Code + " • " + InstrumentType.Name : Code;

        /// <summary>
        /// Gives "order code • customer name" when the order is loaded, else the customer name. A
        /// missing customer leaves "order code • ", or null when there is no order either.
        /// </summary>
        [Ignore]
        public string ServiceOrderCustomer => OrderService != null ? OrderService.Code + " • " + Customer?.Name : Customer?.Name;

        /// <summary>
        /// Stored column, left out of JSON. GetInstruments fills it with all non-removed
        /// collections of the instrument, while the view model's save writes only the unsynced ones
        /// into it.
        /// </summary>
        [JsonIgnore]
        public int Collections
        {
            get => _collections;
            set => SetProperty(ref _collections, value);
        }

        /// <summary>
        /// Non-removed collections of this instrument not yet synced, as counted by GetInstruments;
        /// CollectionCount reads it.
        /// </summary>
        [JsonIgnore]
        public int CollectionsSync
        {
            get => _collectionSync;
            set => SetProperty(ref _collectionSync, value);
        }

        /// <summary>
        /// Null when nothing is waiting, the single-collection text at 1, and the plural text
        /// formatted with the count above that.
        /// </summary>
        [Ignore, JsonIgnore]
        public string CollectionCount => CollectionsSync != 0 ? (CollectionsSync == 1 ? AppResources.HasCollectNotSync : string.Format(AppResources.HasCollectsNotSync, CollectionsSync)) : null;

        // The row binds the app's texts as Resources[Key], as the view models do.
        [Ignore, JsonIgnore]
        public BaseViewModel.TextResources Resources { get; } = new BaseViewModel.TextResources();

        public DateTime? ExpirationDate { get; set; }

        /// <summary>
        /// With no ExpirationDate the date part is empty, leaving the label followed by ": ".
        /// </summary>
        [Ignore, JsonIgnore]
        public string ExpirationDateFormated => AppResources.SampleExpirationDate + ": " + ExpirationDate?.ToString(AppResources.DateFormat);

        public DateTime? CollectDate
        {
            get => _collectDate;
            set => SetProperty(ref _collectDate, value);
        }

        public string CollectPlaceName { get; set; }
        public string CollectPlaceAddress { get; set; }
        
        [Ignore]
        public Neighborhood CollectPlaceNeighborhood { get; set; }
        public string CollectPlaceNeighborhoodIdentifier { get; set; }
        
        [Ignore]
        public City CollectPlaceCity { get; set; }
        public string CollectPlaceCityIdentifier { get; set; }
        
        [Ignore]
        public State CollectPlaceState { get; set; }
        public string CollectPlaceStateIdentifier { get; set; }
        
        [Ignore]
        public bool IsFirst
        {
            get => _isFirst;
            set => SetProperty(ref _isFirst, value);
        }

        [Ignore]
        public bool IsLast
        {
            get => _isLast;
            set => SetProperty(ref _isLast, value);
        }

        /// <summary>
        /// Loads the list for one screen: the unit's instruments that are not removed and whose
        /// IsSample equals isSample, sorted by Code. When a service order identifier is given, only
        /// that order's instruments are kept. Related rows are read up front and matched to each
        /// instrument in memory.
        /// </summary>
        public static List<Instrument> GetInstruments(SQLiteConnection conn, int unitId, string serviceOrderIdentifier, bool isSample)
        {
            // These three stay table queries that have not run yet, so each FirstOrDefault on them
            // below runs its own database query; the lists after them are read once.
            var instrumentTypes = conn.Table<InstrumentType>().Where(it => it.UnitId == unitId);
            var customers = conn.Table<Customer>().Where(it => it.UnitId == unitId);
            var serviceOrders = conn.Table<ServiceOrder>().Where(it => it.UnitId == unitId);
            var allSectors = conn.Table<Sector>().Where(s => s.UnitId == unitId && !s.Removed).ToList();
            // Neighborhoods, cities and states are filtered only on the removed flag, not by unit.
            var allNeighborhood = conn.Table<Neighborhood>().Where(n => !n.Removed).ToList();
            var allCities = conn.Table<City>().Where(n => !n.Removed).ToList();
            var allStates = conn.Table<State>().Where(n => !n.Removed).ToList();
            var instruments = string.IsNullOrWhiteSpace(serviceOrderIdentifier) ? conn.Table<Instrument>().Where(i => i.UnitId == unitId && !i.Removed && i.IsSample == isSample).ToList()
                            : conn.Table<Instrument>().Where(i => i.UnitId == unitId && !i.Removed && i.ServiceOrderIdentifier == serviceOrderIdentifier && i.IsSample == isSample).ToList();
            // This query has not run yet either; each Count below is its own count query over
            // collections not marked removed.
            var collections = conn.Table<Collection>().Where(c => !c.Removed);
            List<InstrumentBand> allBands = null;
            var allCustomerSectors = conn.Table<CustomerSector>().Where(cs => !cs.Removed).ToList();
            // Samples get no bands, so this bulk lookup is skipped for them and allBands stays
            // null.
            if (!isSample)
            {
                // Instrument identifiers are written into the SQL as quoted strings with every
                // single quote doubled, so a'b becomes 'a''b'. The join keeps only bands not
                // marked removed.
                string qBands = @"select ib.* from instrument_bands ib
                         inner join instruments i on (i.Identifier=ib.InstrumentIdentifier)
                         where ib.Removed=0 and i.Identifier in (" + instruments.Concat(i => "'" + i.Identifier?.Replace("'", "''") + "'") + ")";
                allBands = conn.Query<InstrumentBand>(qBands).ToList();

                // Then loads the measurement units named by those bands, each distinct identifier
                // quoted the same way, skipping units marked removed.
                qBands = @"select mu.* from measurement_units mu
                         where mu.Removed=0 and mu.Identifier in (" + allBands.Select(ib => ib.MeasurementUnitIdentifier).Distinct().Concat(i => "'" + i?.Replace("'", "''") + "'") + ")";
                var units = conn.Query<MeasurementUnit>(qBands).ToList();

                foreach (var band in allBands)
                {
                    // A band whose unit is not found keeps MeasurementUnit null.
                    band.MeasurementUnit = units.FirstOrDefault(mu => mu.Identifier == band.MeasurementUnitIdentifier);
                }
            }
            foreach (var instrument in instruments)
            {
                instrument.InstrumentType = instrumentTypes.FirstOrDefault(it => it.Identifier == instrument.InstrumentTypeIdentifier);
                // Samples get a null band list rather than an empty one.
                instrument.InstrumentBands = isSample ? null : new ObservableRangeCollection<InstrumentBand>(allBands.Where(ib => ib.InstrumentIdentifier == instrument.Identifier).ToList());
                instrument.Customer = customers.FirstOrDefault(c => c.Identifier == instrument.CustomerIdentifier);
                instrument.OrderService = serviceOrders.FirstOrDefault(os => os.Identifier == instrument.ServiceOrderIdentifier);
                // The sector is looked up only when an identifier is set, among the unit's
                // non-removed sectors; otherwise it is null.
                instrument.CurrentSector = !string.IsNullOrWhiteSpace(instrument.CurrentSectorIdentifier) ? allSectors.FirstOrDefault(s => s.Identifier == instrument.CurrentSectorIdentifier) : null;
                instrument.CollectPlaceNeighborhood = allNeighborhood.FirstOrDefault(n => n.Identifier == instrument.CollectPlaceNeighborhoodIdentifier);
                instrument.CollectPlaceCity = allCities.FirstOrDefault(c => c.Identifier == instrument.CollectPlaceCityIdentifier);
                // Both counts are made per instrument and leave out removed collections: first
                // those not yet synced, then all of them.
                instrument.CollectionsSync = collections.Count(c => c.InstrumentIdentifier == instrument.Identifier && !c.IsSynced);
                instrument.Collections = collections.Count(c => c.InstrumentIdentifier == instrument.Identifier);
                instrument.CollectPlaceState = allStates.FirstOrDefault(s => s.Identifier == instrument.CollectPlaceStateIdentifier);
                instrument.CustomerSector = allCustomerSectors.FirstOrDefault(cs => cs.Identifier == instrument.CustomerSectorIdentifier);
            }
            return instruments.OrderBy(i => i.Code).ToList();
        }

        /// <summary>
        /// Returns the instrument's non-removed bands ordered by RowIndex, each with its
        /// measurement unit when one is named. A blank identifier gives an empty list without
        /// touching the database. All measurement units, removed or not, are read once and matched
        /// in memory.
        /// </summary>
        public static  List<InstrumentBand> GetBands(SQLiteConnection conn, string instrumentIdentifier)
        {
            if (!string.IsNullOrWhiteSpace(instrumentIdentifier))
            {
                var allBands = conn.Table<InstrumentBand>().Where(ib => ib.InstrumentIdentifier == instrumentIdentifier && !ib.Removed).ToList();
                var allMeasurementUnits = conn.Table<MeasurementUnit>().ToList();
                foreach (var bandItem in allBands)
                {
                    if (!string.IsNullOrWhiteSpace(bandItem.MeasurementUnitIdentifier))
                    {
                        bandItem.MeasurementUnit = allMeasurementUnits.FirstOrDefault(mu => mu.Identifier == bandItem.MeasurementUnitIdentifier);
                    }
                }
                return allBands.OrderBy(ib => ib.RowIndex).ToList();
            }
            else
            {
                return new List<InstrumentBand>();
            }
        }

        /// <summary>
        /// Brings instruments into the local database for the current user's unit. Non-blank
        /// identifiers take precedence and are fetched from the API; otherwise the given list is
        /// used. With neither, Import runs on an empty list, which still recounts the service
        /// orders. Returns false when fetching or importing throws, writing only the message to the
        /// console; ValidateToken runs before the try, so its exceptions reach the caller.
        /// </summary>
        public static async Task<bool> ImportInstrument(string identifiers, List<Instrument> instruments = null)
        {
            await App.ValidateToken();
            try
            {
                var items = new List<Instrument>();
                
                if (!string.IsNullOrWhiteSpace(identifiers))
                {
                    items = await ApiSync.GetInstruments(App.Token, identifiers);
                }
                else if (instruments != null)
                {
                    items = instruments;
                }
                
                var unitId = App.CurrentUser.UnitId;
                await Import(items, unitId);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Runs on a worker thread with one connection. For each instrument, the related objects it
        /// carries are written first and their identifiers copied onto it. Then the instrument
        /// itself is written, followed by its bands with their references and its fields. At the
        /// end, the totals of every service order are recomputed. Only each instrument's fields are
        /// written in a transaction, so a failure partway leaves earlier instruments written.
        /// </summary>
        public static async Task Import(List<Instrument> items, int unitId)
        {
            await Task.Run(() =>
            {
                using (var conn = new Database().GetConnection())
                {
                    foreach (var item in items)
                    {

                        item.UnitId = unitId;
                        // Every instrument must carry its InstrumentType, because its Identifier
                        // is read without a null check.
                        item.InstrumentTypeIdentifier = item.InstrumentType.Identifier;
                        item.InstrumentType.UnitId = unitId;
                        conn.InsertOrReplace(item.InstrumentType);
                        // Model, supplier and customer sector identifiers are cleared when the
                        // object is absent, so a link from an earlier import does not remain.
                        // Customer, service order and current sector keep their old identifier
                        // when absent.
                        if (item.InstrumentModel != null)
                        {
                            item.InstrumentModelIdentifier = item.InstrumentModel.Identifier;
                            // The model is tied to the instrument's type before it is written.
                            item.InstrumentModel.InstrumentTypeIdentifier = item.InstrumentType.Identifier;
                            conn.InsertOrReplace(item.InstrumentModel);
                        }
                        else
                        {
                            item.InstrumentModelIdentifier = null;
                        }

                        if (item.Customer != null)
                        {
                            item.CustomerIdentifier = item.Customer.Identifier;
                            item.Customer.UnitId = unitId;
                            conn.InsertOrReplace(item.Customer);
                        }
                        if (item.OrderService != null)
                        {
                            item.ServiceOrderIdentifier = item.OrderService.Identifier;
                            item.OrderService.UnitId = unitId;
                            var service = item.OrderService;
                            // An order with no customer of its own takes the instrument's customer
                            // identifier. That identifier is already the new one when a Customer
                            // came with the instrument.
                            if (string.IsNullOrWhiteSpace(service.CustomerIdentifier))
                            {
                                service.CustomerIdentifier = item.CustomerIdentifier;
                            }
                            conn.InsertOrReplace(item.OrderService);
                        }

                        if (item.CurrentSector != null)
                        {
                            item.CurrentSectorIdentifier = item.CurrentSector.Identifier;
                            item.CurrentSector.UnitId = unitId;
                            conn.InsertOrReplace(item.CurrentSector);
                        }

                        if (item.Supplier != null)
                        {
                            item.SupplierIdentifier = item.Supplier.Identifier;
                            item.Supplier.UnitId = unitId;
                            conn.InsertOrReplace(item.Supplier);
                        }
                        else
                        {
                            item.SupplierIdentifier = null;
                        }
                        if (item.CustomerSector != null)
                        {
                            item.CustomerSectorIdentifier = item.CustomerSector.Identifier;
                            conn.InsertOrReplace(item.CustomerSector);
                        }
                        else
                        {
                            item.CustomerSectorIdentifier = null;
                        }

                        conn.InsertOrReplace(item.Customer);
                        conn.InsertOrReplace(item);
                        // Each band needs its MeasurementUnit, whose identifier is copied onto the
                        // band. The unit row is written only when Find by that identifier returns
                        // nothing, so a unit already stored is left unchanged.
                        foreach (var instrumentBand in item.InstrumentBands)
                        {
                            instrumentBand.InstrumentIdentifier = item.Identifier;
                            instrumentBand.MeasurementUnitIdentifier = instrumentBand.MeasurementUnit.Identifier;
                            if (conn.Find<MeasurementUnit>(instrumentBand.MeasurementUnitIdentifier) == null)
                            {
                                conn.InsertOrReplace(instrumentBand.MeasurementUnit);
                            }
                            conn.InsertOrReplace(instrumentBand);
                            // The band's old references are deleted before the new ones are
                            // written, so references dropped on the server do not remain; a band
                            // with null References ends with none.
                            conn.Execute("delete from instruments_bands_references where InstrumentBandIdentifier=?", instrumentBand.Identifier);
                            if(instrumentBand.References != null){
                                foreach(var reference in instrumentBand.References)
                                {
                                    reference.InstrumentBandIdentifier = instrumentBand.Identifier;
                                    conn.InsertOrReplace(reference);
                                }
                            }
                        }
                        // Fields are replaced the same way: all rows for this instrument are
                        // deleted, then the given list is inserted in one transaction.
                        conn.Execute("delete from fields where FkIdentifier=?", item.Identifier);
                        conn.InsertAll(item.Fields, true);
                    }

                    // Recounts every service order from the instruments table. An order with two
                    // non-removed instruments and one sample gets TotalInstruments 2 and
                    // TotalSamples 1; orders with none get 0.
                    var query = @"update service_orders set TotalInstruments=(select count(i.Identifier) from instruments i where i.Removed=0 and i.ServiceOrderIdentifier=service_orders.Identifier and i.IsSample=0),
                                                                       TotalSamples=(select count(i.Identifier) from instruments i where i.Removed=0 and i.ServiceOrderIdentifier=service_orders.Identifier and i.IsSample=1)";
                    conn.Execute(query);
                }
            });
        }

    }
}
