/*
 * Holds a calibration collection record, stored in the SQLite table "collections", and the
 * in-memory graph the collection screens bind to. That graph covers the instrument, calibration
 * type, performer, service order, environment standards, parameters, and tables with rows. Setters
 * raise change notifications. Derived texts such as FormatedTitle and FormatedTabbles read the
 * graph, so Instrument and Tables must be loaded first. Static helpers work out the next
 * collection code for a unit, list a unit's collections, load one collection fully and send codes
 * of removed collections; instance helpers rebuild the grouped column list and remove tables while
 * keeping the first and last flags right.
 */
using System.Collections.Generic;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Helpers;
using Newtonsoft.Json;
using SQLite;
using System.Linq;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms.Internals;
using DormeTo.Coletor.Enums;
using Microsoft.AppCenter.Crashes;
using System.Text.RegularExpressions;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.ViewModels;

namespace DormeTo.Coletor.Model
{
    [Table("collections"),Preserve(AllMembers = true)]
    public partial class Collection : Base
    {
        bool _isSelected;
        [Ignore]
        public bool IsSelected {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        //Indica se a coleta vai ser de verificação de campo
        bool _isFieldCalibration;

        /// <summary>
        /// Stored. For a new collection, the view model's LoadInit sets it from the service order's
        /// place, and ExecuteChangeInFieldCommand toggles it.
        /// </summary>
        public bool IsFieldCalibration {
            get => _isFieldCalibration;
            set => SetProperty(ref _isFieldCalibration, value);
        }

        /// <summary>
        /// Stored but left out of JSON; every save in CollectionDataViewModel resets it to
        /// NOTVALIDATE.
        /// </summary>
        EStatusColectValidate _statusValidate;
        [JsonIgnore]
        public EStatusColectValidate StatusValidate {
            get => _statusValidate;
            set => SetProperty( ref _statusValidate, value);
        }

        bool _isSelectionEnabled;
        [Ignore]
        public bool IsSelectionEnabled
        {
            get => _isSelectionEnabled;
            set => SetProperty(ref _isSelectionEnabled, value);
        }

        /// <summary>
        /// Starts true, and GetCollections sets it to true again for every collection it loads.
        /// </summary>
        bool _isEditionEnabled = true;
        [Ignore]
        public bool IsEditionEnabled
        {
            get => _isEditionEnabled;
            set => SetProperty(ref _isEditionEnabled, value);
        }

        [Ignore]
        public ObservableRangeCollection<GroupColumns> GroupColumnsItems {
            get => groupColumnItems;
            set {
                SetProperty( ref groupColumnItems, value);
                OnPropertyChanged( nameof(GroupColumnsItems));
            }
        }

        public ObservableRangeCollection<GroupColumns> groupColumnItems;

        public int UnitId { get; set; }
        [Ignore]
        public Unit Unit { get; set; }

        public string InstrumentIdentifier { get; set; }
        [Ignore]
        public Instrument Instrument { get; set; }

        [JsonIgnore]
        public string InstrumentIdentifierValidate { get; set; }
        [Ignore,JsonIgnore]
        public Instrument InstrumentValidate { get; set; }

        /// <summary>
        /// GetFormatedNextCode and GetSingleNextCode read and parse this code on the unit's stored
        /// collections to number new collections.
        /// </summary>
        public string Code { get; set; }

        string _finalCode;

        /// <summary>
        /// When set, FinalCode takes precedence over Code in CodeFormated and FormatedTitle; the
        /// view model fills it from the server when online and when it is not yet set.
        /// </summary>
        public string FinalCode {
            get => _finalCode;
            set {
                // CodeFormated depends on this value, so its change is announced here as well.
                SetProperty(ref this._finalCode, value);
                OnPropertyChanged( nameof(this.CodeFormated));
            }
        }

        public DateTime Date { get; set; }

        [Ignore] public string FormatedDate => Date.ToString( AppResources.DateFormat);

        // The row binds the app's texts as Resources[Key], as the view models do.
        [Ignore, JsonIgnore]
        public BaseViewModel.TextResources Resources { get; } = new BaseViewModel.TextResources();

        /// <summary>
        /// Uses FinalCode unless it is blank, else Code, then " • " and the instrument code. A
        /// blank FinalCode, Code "000012" and instrument code "B-7" give "000012 • B-7". Reading
        /// this throws unless Instrument is loaded.
        /// </summary>
        [Ignore] public string FormatedTitle => (String.IsNullOrWhiteSpace(FinalCode) ? Code : FinalCode) + " • " + Instrument.Code;

        [Ignore]
        public string CodeFormated
        {
            get
            {
                if (!String.IsNullOrWhiteSpace(FinalCode))
                    return FinalCode;
                return Code;
            }
        }

        /// <summary>
        /// Reading this needs both Instrument and its InstrumentType loaded.
        /// </summary>
        [Ignore]
        public string FormatedInstrument => Instrument.Code + " • " + Instrument.InstrumentType.Name;

        [Ignore]
        public string FormatedTabbles
        {
            get
            {
                // Tables must not be null here; the constructor gives an empty list.
                int tablesCount = Tables.Count;

                if (tablesCount > 0)
                {
                    // A table counts as filled only when every row is IsFilled, so a table with no
                    // rows also counts. Three tables with two of them complete give the Tables
                    // text followed by ": 2/3".
                    int fillingTablesCount = Tables.Where( t=> t.Rows.All( r=> r.IsFilled)).Count();

                    return $"{AppResources.Tables}: {fillingTablesCount}/{tablesCount}";
                }
                else
                {
                    return "";
                }
            }

        }

        [Ignore]
        public bool ShowFormatedTabbles => Tables.Count > 0;

        public string CalibrationTypeIdentifier { get; set; }
        [Ignore]
        public CalibrationType CalibrationType { get; set; }

        bool _isFinished;
        public bool IsFinished {
            get => _isFinished;
            set => SetProperty(ref this._isFinished , value);
        }

        /// <summary>
        /// Cleared on every save by the view model and set once the server accepts the data, as
        /// SendRemovedCodes does for removed collections.
        /// </summary>
        public bool IsSynced { get; set; }

        public DateTime? SyncDate { get; set; }

        public string PerformerIdentifier { get; set; }
        [Ignore]
        public User Performer { get; set; }

        bool _isFirst, _isLast;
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

        public string ServiceOrderIdentifier { get; set; }

        [Ignore]
        public ServiceOrder ServiceOrder { get; set; }

        /// <summary>
        /// The twelve environment readings are stored as entered; SetDefaultEnviromentParameters
        /// fills them from the saved preferences.
        /// </summary>
        public decimal TemperatureInitial { get; set; }

        public decimal MiddleTemperature { get; set; }

        public decimal TemperatureFinal { get; set; }

        public decimal TemperatureVariation { get; set; }

        public string TemperatureStandardIdentifier { get; set; }

        StandardBand temperatureStandard;
        /// <summary>
        /// In memory only; the stored link is TemperatureStandardIdentifier, so callers set both,
        /// as SetTemperatureStandard in the view model does. The setter also announces
        /// TemperatureStandardFormated. The humidity and pressure standards follow the same
        /// pattern.
        /// </summary>
        [Ignore, JsonIgnore]
        public StandardBand TemperatureStandard
        {
            get => temperatureStandard;
            set 
            {
                SetProperty(ref temperatureStandard,value);
                OnPropertyChanged(nameof(TemperatureStandardFormated));
                
            }
        }

        /// <summary>
        /// Null when no standard band is set or when the band has no Standard loaded.
        /// </summary>
        [Ignore,JsonIgnore]
        public string TemperatureStandardFormated => TemperatureStandard?.Standard?.CodeFormated;

        public decimal HumidityInitial { get; set; }

        public decimal MiddleHumidity { get; set; }

        public decimal HumidityFinal { get; set; }

        public decimal HumidityVariation { get; set; }

        public string HumidityStandardIdentifier { get; set; }

        StandardBand humidityStandard;
        [Ignore,JsonIgnore]
        public StandardBand HumidityStandard
        {
            get => humidityStandard;
            set
            {
                SetProperty( ref humidityStandard , value );
                OnPropertyChanged( nameof(HumidityStandardFormated) );

            }
        }

        [Ignore,JsonIgnore]
        public string HumidityStandardFormated => HumidityStandard?.Standard?.CodeFormated;

        public decimal PressureInitial { get; set; }
        
        public decimal MiddlePressure { get; set; }

        public decimal PressureFinal { get; set; }

        public decimal PressureVariation { get; set; }

        public string PressureStandardIdentifier { get; set; }

        StandardBand pressureStandard;
        [Ignore,JsonIgnore]
        public StandardBand PressureStandard
        {
            get => pressureStandard;
            set
            {
                SetProperty( ref pressureStandard , value );
                OnPropertyChanged( nameof(PressureStandardFormated) );

            }
        }

        public string PressureStandardFormated => PressureStandard?.Standard?.CodeFormated;

        public string Observation { get; set; }

        public bool IsAssay { get; set; }

        /// <summary>
        /// Assays show the flask icon, other collections the scale icon.
        /// </summary>
        [Ignore]
        public string Icon => IsAssay ? "ic_flask_outline.png" : "ic_scale.png";

        ObservableRangeCollection<CalRegTable> tables;
        [Ignore]
        public ObservableRangeCollection<CalRegTable> Tables {
            get { return tables; }
            set { SetProperty( ref this.tables , value); OnPropertyChanged( nameof(Tables)); }
        }

        [Ignore]
        public ObservableRangeCollection<CalParameter> Parameters { get; set; }

        CalRegTable _selectedTable;
        [Ignore]
        public CalRegTable SelectedTable {
            get => _selectedTable;
            set => SetProperty(ref _selectedTable, value );
        }

        /// <summary>
        /// Both flags are read from Tables, but their change notifications come only from the
        /// CountTable setter. Code that changes Tables therefore also sets CountTable, as
        /// RemoveTable and the view model's LoadInit do.
        /// </summary>
        [Ignore]
        public bool TablesIsEmpty => Tables == null || Tables.Count == 0;

        [Ignore]
        public bool TablesIsNotEmpty => Tables != null && Tables.Count > 0;

        int _countTable;
        [Ignore]
        public int CountTable
        {
            get => _countTable;
            set
            {
                SetProperty(ref this._countTable , value);
                OnPropertyChanged(nameof(TablesIsEmpty));
                OnPropertyChanged(nameof(TablesIsNotEmpty));
            }
        }

        /// <summary>
        /// Inserted with the collection on each save, each entry linked to it by
        /// CollectionIdentifier.
        /// </summary>
        [Ignore]
        public List<ReadLog> ReadLogs { get; set; }

        /// <summary>
        /// Copied from the selected table by UpdateValuesList.
        /// </summary>
        string _selectedStandards;
        [Ignore]
        public string SelectedStandards {
            get => _selectedStandards;
            set => SetProperty( ref this._selectedStandards, value);
        }

        /// <summary>
        /// Every list starts empty rather than null, so the counts and loops in this class and in
        /// the view model can run before anything is loaded.
        /// </summary>
        public Collection() : base()
        {
            GroupColumnsItems = new ObservableRangeCollection<GroupColumns>();
            Tables = new ObservableRangeCollection<CalRegTable>();
            Parameters = new ObservableRangeCollection<CalParameter>();
            ReadLogs = new List<ReadLog>();
        }

        /// <summary>
        /// Does nothing without a selected table. Otherwise it copies the table's standards text
        /// and then, on a worker thread, flattens the column items of all rows.
        /// CalRegRow.GetGroupStructure groups them into a new GroupColumnsItems. Because the method
        /// is async void, callers go on before the new list is in place.
        /// </summary>
        public async void UpdateValuesList()
        {

            if(SelectedTable == null)
            {
                return;
            }

            SelectedStandards = SelectedTable.SelectedStandards;

            await Task.Run(() => {
                var list = SelectedTable.Rows.SelectMany(r => r.ColumnItems).ToList();
                var listGroup = CalRegRow.GetGroupStructure(list);
                // Assigned inside the worker task, so its change notification is raised from that
                // thread.
                GroupColumnsItems = new ObservableRangeCollection<GroupColumns>(listGroup); 
            });

        }

        /// <summary>
        /// Copies the twelve environment readings and three standard identifiers from a fresh
        /// EnviromentPreferences. It then loads each named standard band, using its own connection
        /// for each. A blank identifier leaves the matching standard object as it was.
        /// </summary>
        public void SetDefaultEnviromentParameters()
        {
            var enviromentParams = new EnviromentPreferences();
            HumidityInitial = enviromentParams.HumidityInitial;
            HumidityVariation = enviromentParams.HumidityVariation;
            MiddleHumidity = enviromentParams.MiddleHumidity;
            HumidityFinal = enviromentParams.HumidityFinal;

            MiddlePressure = enviromentParams.MiddlePressure;
            PressureVariation = enviromentParams.PressureVariation;
            PressureFinal = enviromentParams.PressureFinal;
            PressureInitial = enviromentParams.PressureInitial;

            TemperatureFinal = enviromentParams.TemperatureFinal;
            MiddleTemperature = enviromentParams.MiddleTemperature;
            TemperatureInitial = enviromentParams.TemperatureInitial;
            TemperatureVariation = enviromentParams.TemperatureVariation;

            //Padrões
            HumidityStandardIdentifier = enviromentParams.HumidityStandardIdentifier;
            TemperatureStandardIdentifier = enviromentParams.TemperatureStandardIdentifier;
            PressureStandardIdentifier = enviromentParams.PressureStandardIdentifier;

            if (!String.IsNullOrEmpty(HumidityStandardIdentifier))
            {
                using(var conn = new Database().GetConnection())
                {
                    HumidityStandard = StandardBand.GetByIdentifier(conn, HumidityStandardIdentifier);
                }
            }

            if (!String.IsNullOrEmpty(PressureStandardIdentifier))
            {
                using (var conn = new Database().GetConnection())
                {
                    PressureStandard = StandardBand.GetByIdentifier(conn, PressureStandardIdentifier);
                }
            }

            if (!String.IsNullOrEmpty(TemperatureStandardIdentifier))
            {
                using (var conn = new Database().GetConnection())
                {
                    TemperatureStandard = StandardBand.GetByIdentifier(conn, TemperatureStandardIdentifier);
                }
            }
        }

        /// <summary>
        /// The unit's format is used only when the unit keeps collection codes and has a device
        /// code; otherwise a plain six-digit counter is used. unit must not be null.
        /// </summary>
        public static string GetNextCode(Unit unit)
        {
            if(unit.PreserveCollectionCode && unit.DeviceCode != null)
            {
                return GetFormatedNextCode(unit);
            }

            return GetSingleNextCode(unit);
        }

        /// <summary>
        /// Finds the highest number among the unit's non-removed codes that match the format and
        /// fall in the current year, adds one and fills in the format. With the default pattern,
        /// device 7 and an existing "07-000041/" followed by this year, the result is "07-000042/"
        /// followed by this year.
        /// </summary>
        static string GetFormatedNextCode(Unit unit)
        {
            string pattern = String.IsNullOrWhiteSpace(unit.CollectionCodeFormat) ? "${device}-${number}/${year4}" : unit.CollectionCodeFormat;
            string searchPattern = GetSearchPattern(pattern);

            List<Collection> collectionsInUnit = new List<Collection>();
            using (var conn = new Database().GetConnection())
            {
                // Removed collections do not take part, so their numbers can be handed out again.
                var sql = "select Code from collections where Removed=0 and UnitId=? order by Code desc";
                collectionsInUnit = conn.Query<Collection>(sql, unit.Id).ToList();
            }


            int number = 0;

            foreach (var collection in collectionsInUnit)
            {
                Match collectionMatch = Regex.Match(collection.Code, searchPattern);
                if (collectionMatch.Success)
                {
                    var collectionNumber = Convert.ToInt32(collectionMatch.Groups["number"].Value);
                    var collectionYear = collectionMatch.Groups["year"].Success ? Convert.ToInt32(collectionMatch.Groups["year"].Value) : DateTime.Today.Year;

                    // Two-digit year groups get 2000 added so they can be compared with the
                    // four-digit current year.
                    if (collectionYear < 99)
                    {
                        collectionYear += 2000;
                    }

                    // Only codes from the current calendar year take part, so numbering starts
                    // again at 1 each year. Codes that match the pattern but belong to an earlier
                    // year are skipped; a format without a year counts every matching code.
                    if (DateTime.Today.Year == collectionYear)
                    {
                        if (collectionNumber > number)
                        {
                            number = collectionNumber;
                        }
                    }
                    
                }

            }

            // With no match in this year, number is still 0, so the year's first code gets 1.
            number++;

            // Matching the zero-filled format against the search pattern gives each token's zeros,
            // such as "00" for device and "000000" for number. These serve as .NET numeric formats
            // below.
            var formatMatch = Regex.Match(GetCodeFormat(pattern), searchPattern);

            // "${number}" is printed with at least six digits and "${device}" with at least two,
            // so number 42 becomes "000042" and device 7 becomes "07".
            return pattern
                .Replace("${device}", unit.DeviceCode.Value.ToString(formatMatch.Groups["device"].Value))
                .Replace("${number}", number.ToString(formatMatch.Groups["number"].Value))
                .Replace("${year2}", DateTime.Today.ToString("yy"))
                .Replace("${year4}", DateTime.Today.ToString("yyyy"));
        }

        /// <summary>
        /// Builds a regex with named groups: device has 2–3 digits and number 3–6 digits, while
        /// "year" takes 4 or 2 digits for either year token. Only "-" is escaped, so any other
        /// character of the format keeps its regex meaning. The pattern is not anchored, so a code
        /// with extra text around a match still matches.
        /// </summary>
        static string GetSearchPattern(string pattern)
        {
            return pattern
                .Replace("-", @"\-")
                .Replace("${device}", @"(?<device>[0-9]{2,3})")
                .Replace("${number}", @"(?<number>[0-9]{3,6})")
                .Replace("${year4}", @"(?<year>[0-9]{4})")
                .Replace("${year2}", @"(?<year>[0-9]{2})");
        }

        /// <summary>
        /// Turns every token into zeros so that GetFormatedNextCode can read a numeric format for
        /// each token back from a regex match.
        /// </summary>
        static string GetCodeFormat(string pattern)
        {
            return pattern
                .Replace("${device}", "00")
                .Replace("${number}", "000000")
                .Replace("${year4}", "0000")
                .Replace("${year2}", "00");
        }

        /// <summary>
        /// Takes the first Code in descending order among the unit's non-removed collections, adds
        /// one and pads to six digits, so "000041" gives "000042". With no collections the result
        /// is "000001"; a code that is not a number parses as 0 and also gives "000001".
        /// </summary>
        static string GetSingleNextCode(Unit unit)
        {
            using (var conn = new Database().GetConnection())
            {
                var sql = "select Code from collections where Removed=0 and UnitId=? order by Code desc";

                var collectionsInUnit = conn.Query<Collection>(sql,unit.Id);

                if(collectionsInUnit.Count == 0)
                {
                    return "000001";
                }

                // Descending order compares the stored text, which matches numeric order only
                // while codes have the same width, as the padding below keeps them.
                int.TryParse( collectionsInUnit[0].Code , out int lastCode );

                lastCode++;

                // Pads with zeros up to six digits; from 100000 on, the number is returned as it
                // is.
                if (lastCode < 10)
                {
                    return "00000" + lastCode;
                }
                else if (lastCode < 100)
                {
                    return "0000" + lastCode;
                }
                else if (lastCode < 1000)
                {
                    return "000" + lastCode;
                }
                else if (lastCode < 10000)
                {
                    return "00" + lastCode;
                }
                else if (lastCode < 100000)
                {
                    return "0" + lastCode;
                }
                else
                {
                    return "" + lastCode;
                }

            }
        }

        /// <summary>
        /// Returns the unit's collections not marked removed, sorted by Code descending. Each gets
        /// its instrument and that instrument's customer and type, plus its service order when it
        /// names one. Related tables are read whole once and matched in memory; a collection whose
        /// instrument is missing keeps Instrument null.
        /// </summary>
        public static List<Collection> GetCollections(SQLiteConnection conn,int unitId)
        {
            var collections = conn.Table<Collection>().Where( c => !c.Removed && c.UnitId == unitId).ToList();

            List<Instrument> instruments = conn.Table<Instrument>().ToList();

            List<InstrumentType> instrumentsTypes = conn.Table<InstrumentType>().ToList();

            List<Customer> customers = conn.Table<Customer>().ToList();

            var orders = conn.Table<ServiceOrder>().ToList();

            foreach (var collection in collections)
            {
                collection.IsEditionEnabled = true;

                collection.Instrument = instruments.FirstOrDefault( i=> i.Identifier == collection.InstrumentIdentifier);

                if(collection.Instrument != null)
                {
                    collection.Instrument.Customer = customers.FirstOrDefault( c => c.Identifier == collection.Instrument.CustomerIdentifier);

                    collection.Instrument.InstrumentType = instrumentsTypes.FirstOrDefault( c => c.Identifier == collection.Instrument.InstrumentTypeIdentifier);

                    if (!String.IsNullOrWhiteSpace(collection.Instrument.ServiceOrderIdentifier))
                    {
                        collection.Instrument.OrderService = orders.FirstOrDefault( c => c.Identifier == collection.Instrument.ServiceOrderIdentifier);
                    } 
                }
            }

            return collections.OrderByDescending( c=> c.Code ).ToList();
        }

        /// <summary>
        /// Filters in memory after loading. isSynced false gives every unsynced collection,
        /// whatever month and year are. isSynced true gives synced collections dated in year, and
        /// also in month unless month is 0; (true, 3, Y) keeps synced collections from March of Y.
        /// The result keeps database order.
        /// </summary>
        public static List<Collection> GetCollections(SQLiteConnection conn, int unitId, bool isSynced, int month, int year)
        {
            var collections = conn.Table<Collection>().Where(c => !c.Removed && c.UnitId == unitId ).ToList();

            if (!isSynced)
                collections = collections.Where(c => !c.IsSynced).ToList();
            else
            {
                if (month != 0)
                    collections = collections.Where(c =>
                    {
                        if (c.IsSynced)
                        {
                            if (c.Date.Month == month)
                            {
                                return c.Date.Year == year;
                            }
                        }

                        return false;
                    }).ToList();
                else
                    collections = collections.Where(c =>
                            c.IsSynced && c.Date.Year == year).ToList();
            }

            List<Instrument> instruments = conn.Table<Instrument>().ToList();

            List<InstrumentType> instrumentsTypes = conn.Table<InstrumentType>().ToList();

            List<Customer> customers = conn.Table<Customer>().ToList();

            var orders = conn.Table<ServiceOrder>().ToList();

            foreach (var collection in collections)
            {
                collection.IsEditionEnabled = true;

                // Every collection's instrument must exist here, because its fields are read
                // without a null check.
                collection.Instrument = instruments.FirstOrDefault(i => i.Identifier == collection.InstrumentIdentifier);

                collection.Instrument.Customer = customers.FirstOrDefault(c => c.Identifier == collection.Instrument.CustomerIdentifier);

                collection.Instrument.InstrumentType = instrumentsTypes.FirstOrDefault(c => c.Identifier == collection.Instrument.InstrumentTypeIdentifier);

                if (!String.IsNullOrWhiteSpace(collection.Instrument.ServiceOrderIdentifier))
                {
                    collection.Instrument.OrderService = orders.FirstOrDefault( c => c.Identifier == collection.Instrument.ServiceOrderIdentifier);
                }
            }

            return collections;
        }

        /// <summary>
        /// Loads one collection with everything the collection screen uses. Get throws when no row
        /// matches, so the collection, calibration type, performer, instrument, instrument type,
        /// customer and service order must exist; the other links load only when their identifier
        /// is set. Each table not removed then gets its template, columns, band with unit, rows,
        /// standard bands and parameters, and the first and last tables are flagged.
        /// </summary>
        public static Collection GetCollection(SQLiteConnection conn, string identifier)
        {
            var collection = conn.Get<Collection>(identifier);

            collection.CalibrationType = conn.Get<CalibrationType>(collection.CalibrationTypeIdentifier);

            collection.Performer = conn.Get<User>(collection.PerformerIdentifier);

            collection.Instrument = conn.Get<Instrument>(collection.InstrumentIdentifier);
            collection.Instrument.InstrumentType = conn.Get<InstrumentType>(collection.Instrument.InstrumentTypeIdentifier);
            collection.Instrument.Customer = conn.Get<Customer>(collection.Instrument.CustomerIdentifier);

            if (!String.IsNullOrWhiteSpace(collection.Instrument.InstrumentModelIdentifier))
            {
                collection.Instrument.InstrumentModel = conn.Get<InstrumentModel>(collection.Instrument.InstrumentModelIdentifier);
            }

            if (!String.IsNullOrWhiteSpace(collection.Instrument.CustomerSectorIdentifier))
            {
                collection.Instrument.CustomerSector = conn.Get<CustomerSector>(collection.Instrument.CustomerSectorIdentifier);
            }

            if (!String.IsNullOrWhiteSpace(collection.Instrument.ServiceOrderIdentifier))
            {
                collection.Instrument.OrderService = conn.Get<ServiceOrder>(collection.Instrument.ServiceOrderIdentifier);
            }

            if (!String.IsNullOrWhiteSpace(collection.Instrument.SupplierIdentifier))
            {
                collection.Instrument.Supplier = conn.Get<Supplier>(collection.Instrument.SupplierIdentifier);
            }

            if (!String.IsNullOrWhiteSpace(collection.Instrument.CurrentSectorIdentifier))
            {
                collection.Instrument.CurrentSector = conn.Get<Sector>(collection.Instrument.CurrentSectorIdentifier);
            }

            if (!String.IsNullOrWhiteSpace(collection.Instrument.InstrumentType.AccreditationAreaIdentifier))
            {
                collection.Instrument.InstrumentType.AccreditationArea = conn.Get<AccreditationArea>(collection.Instrument.InstrumentType.AccreditationAreaIdentifier);
            }

            if (!String.IsNullOrWhiteSpace(collection.TemperatureStandardIdentifier))
            {
                collection.TemperatureStandard = StandardBand.GetByIdentifier(conn, collection.TemperatureStandardIdentifier);
            }

            if (!String.IsNullOrWhiteSpace(collection.HumidityStandardIdentifier))
            {
                // Sets the backing field directly, so no change notification is raised for
                // HumidityStandard here, unlike the two standards around it.
                collection.humidityStandard = StandardBand.GetByIdentifier(conn, collection.HumidityStandardIdentifier);
            }

            if (!String.IsNullOrWhiteSpace(collection.PressureStandardIdentifier))
            {
                collection.PressureStandard = StandardBand.GetByIdentifier(conn, collection.PressureStandardIdentifier);
            }

            collection.Instrument.Fields = conn.Table<Field>().Where( f => f.FkIdentifier == collection.Instrument.Identifier ).ToList();

            collection.ServiceOrder = conn.Get<ServiceOrder>(collection.ServiceOrderIdentifier);

            // Loads the bands not marked removed, then gives each band its measurement unit with
            // one query per band.
            collection.Instrument.InstrumentBands = new ObservableRangeCollection<InstrumentBand>(conn.Table<InstrumentBand>()
                .Where(ib=> !ib.Removed && ib.InstrumentIdentifier == collection.Instrument.Identifier)
                .ToList());

            foreach(var band in collection.Instrument.InstrumentBands)
            {
                if (!String.IsNullOrWhiteSpace(band.MeasurementUnitIdentifier))
                {
                    band.MeasurementUnit = conn.Table<MeasurementUnit>().FirstOrDefault(b => b.Identifier == band.MeasurementUnitIdentifier);
                }
            }

            // Loads the parameter definitions for the instrument's type and customer. Every stored
            // parameter value of the collection and of its tables is matched to one by
            // ParameterIdentifier; values with no match keep Parameter null.
            var parameters = InstrumentTypeParameter.GetParameters(conn, collection.Instrument.InstrumentTypeIdentifier, collection.Instrument.CustomerIdentifier);

            collection.Parameters = new ObservableRangeCollection<CalParameter>(CalParameter.GetCollectionParameters(conn, collection.Identifier));

            foreach (var param in collection.Parameters)
            {
                param.Parameter = parameters.FirstOrDefault(p => p.Identifier == param.ParameterIdentifier);
            }

            var tables = conn.Table<CalRegTable>().Where( crt => !crt.Removed && crt.CollectionIdentifier == collection.Identifier ).ToList();

            var regTables = RegTable.GetTables(conn, tables.Select( rt=> rt.TableIdentifier).ToList() );

            var regColumns = RegColumn.GetColumnsByTables(conn, regTables);

            var tableIdentifiers = tables.Select(t => (object)t.Identifier).ToArray();

            // One "?" per table identifier passes the values as parameters. With no tables, the
            // list holds the literal 0 so the SQL stays valid, and no arguments are passed.
            var sql = "select crr.* from cal_reg_rows crr where crr.TableIdentifier in (" + (tableIdentifiers.Length > 0 ? String.Join(",", tableIdentifiers.Select(t => "?")) : "0") + ")";

            var regRows = conn.Query<CalRegRow>(sql, tableIdentifiers).ToList();

            // Standard bands for all tables come in one call; a null result is treated below as
            // none.
            var regStandardBands = CalStandardBand.GetCalStandardBands(conn, tables.Select( crt => crt.Identifier).ToList() );

            foreach (CalRegTable table in tables)
            {
                table.Parameters = new ObservableRangeCollection<CalParameter>();

                table.Table = regTables.FirstOrDefault(t => t.Identifier == table.TableIdentifier);

                table.Table.Columns = regColumns.Where( c => c.TableIdentifier == table.TableIdentifier ).ToList();

                if (!String.IsNullOrWhiteSpace(table.BandIdentifier))
                {
                    table.Band = conn.Table<InstrumentBand>().FirstOrDefault(b => b.Identifier == table.BandIdentifier);
                }

                if(table.Band != null && !String.IsNullOrWhiteSpace( table.Band.MeasurementUnitIdentifier ))
                {
                    table.Band.MeasurementUnit = conn.Table<MeasurementUnit>().FirstOrDefault( mu => mu.Identifier == table.Band.MeasurementUnitIdentifier );
                }

                table.Rows = new ObservableRangeCollection<CalRegRow>(regRows.Where(c => c.TableIdentifier == table.Identifier).ToList());

                foreach (CalRegRow row in table.Rows)
                {
                    row.Table = table;

                    // Each row's filled state is worked out from the template columns, which
                    // FormatedTabbles later counts.
                    row.SetIsFilled(table.Table.Columns);
                }

                if(regStandardBands != null)
                {
                    table.StandardBands = new ObservableRangeCollection<CalStandardBand>(regStandardBands.Where(csb => csb.TableIdentifier == table.Identifier));
                }
                else
                {
                    table.StandardBands = new ObservableRangeCollection<CalStandardBand>();
                }

                foreach(var regStandardBand in table.StandardBands)
                {
                    regStandardBand.SetIndexes();
                }

                table.Parameters = new ObservableRangeCollection<CalParameter>(conn.Table<CalParameter>().Where( c => c.TableIdentifier == table.Identifier).ToList()) ;

                foreach (var param in table.Parameters)
                {
                    param.Parameter = parameters.FirstOrDefault(p => p.Identifier == param.ParameterIdentifier);
                }

            }

            // Flags are cleared on every table and then set on the ends, so a single table is both
            // first and last.
            tables.ForEach(sr => 
            {
                sr.IsLast = false;
                sr.IsFirst = false;
            });

            if (tables.Any())
            {
                tables.First().IsFirst = true;
                tables.Last().IsLast = true; 
            }

            collection.Tables = new ObservableRangeCollection<CalRegTable>(tables);

            return collection;
        }

        /// <summary>
        /// Sends the server codes (FinalCode) of removed, unsynced collections that have one, and
        /// marks them synced once the API reports success so they are not sent again. Collections
        /// never given a FinalCode are not sent. Any exception, including a failed request, is only
        /// reported to App Center Crashes.
        /// </summary>
        internal static async Task SendRemovedCodes()
        {
            try
            {
                List<Collection> collectionsRemoved;
                // This connection is closed before the network call, and a new one is opened for
                // the updates afterwards.
                using (SQLiteConnection conn = new Database().GetConnection())
                {
                    collectionsRemoved = conn.Table<Collection>().Where(cal => cal.FinalCode != null && !cal.IsSynced && cal.Removed).ToList();
                }
                if(collectionsRemoved == null || !collectionsRemoved.Any())
                {
                    return;
                }

                var codes = collectionsRemoved.Select(c => c.FinalCode).ToArray();
                if (await ApiSync.SendRemoveCodes(App.Token, codes))
                {
                    using (SQLiteConnection conn = new Database().GetConnection())
                    {
                        foreach(Collection col in collectionsRemoved)
                        {
                            col.IsSynced = true;
                            conn.Update(col);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Removes the table and updates CountTable, which also announces TablesIsEmpty and
        /// TablesIsNotEmpty. Removing the last table clears SelectedTable; otherwise the first and
        /// last flags are reset so the new ends are marked. The table must be in Tables, because an
        /// index of -1 makes RemoveAt throw.
        /// </summary>
        public void RemoveTable(CalRegTable table)
        {
            if (Tables is null) return;

            int deletedIndex = Tables.IndexOf(table);
            Tables.RemoveAt(deletedIndex);
            CountTable = Tables.Count;

            if (CountTable == 0)
            {
                SelectedTable = null;
                return;
            }

            Tables.ForEach(sr =>
            {
                sr.IsLast = false;
                sr.IsFirst = false;
            });

            Tables.First().IsFirst = true;
            Tables.Last().IsLast = true;
        }

    }
}
