/*
 * View model of the collection editing screen. The constructor wires every command, takes the
 * collection and runs LoadInit, which loads lookup lists and, for a stored collection, its full
 * graph. It then subscribes to environment standard choices sent by
 * SelectEnvironmentStandardsViewModel. InitializeAsync later asks the server for a final code when
 * online and when none is set. Commands open the pages that add tables, rows, standards and
 * sequential readings, fill or clear SMC and SMP columns, and toggle flags. ExecuteSaveCommand
 * rewrites the collection with its tables, rows, parameters, standard bands and read logs, sends
 * "UPDATE" and pops the page.
 */
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Helpers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using Color = Xamarin.Forms.Color;
using System.Windows;
using Application = Xamarin.Forms.Application;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Resources;
using Microsoft.AppCenter.Analytics;
using SQLite;
using System.Collections.ObjectModel;
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.CustomRenderers;
using DormeTo.Coletor.Controls;
using DormeTo.Coletor.Views;
using DormeTo.Coletor.Views.CollectionData;
using DormeTo.Coletor.Abstractions;
using Xamarin.Forms.Internals;
using Microsoft.AppCenter.Crashes;

namespace DormeTo.Coletor.ViewModels
{
    /// <summary>
    /// Clase que representa el ViewModel para página de ejecución del 
    /// </summary>
    [Preserve(AllMembers = true)]
    public partial class CollectionDataViewModel : BaseViewModel, IInitialize
    {
        #region Propiedades
        /// <summary>
        /// Lookup lists that LoadInit fills once: the unit's calibration types, the allowed
        /// performers, and the parameter definitions for the instrument's type and customer.
        /// </summary>
        public ObservableRangeCollection<CalibrationType> CalibrationTypes { get; set; }
        public ObservableRangeCollection<User> Users { get; set; }
        public ObservableRangeCollection<InstrumentTypeParameter> Parameters { get; set; }

        private ServiceOrder _serviceOrderSelected;
        public ServiceOrder ServiceOrderSelected
        {
            get { return _serviceOrderSelected; }
            set => SetProperty(ref _serviceOrderSelected, value);
        }
        
        private Collection _collection;
        public Collection Collection
        {
            get { return _collection; }
            set => SetProperty(ref _collection, value);
        }

        /// <summary>
        /// Works as a remove trigger. Choosing a table starts RemoveTableAsync without awaiting it,
        /// and the selection is set back to null at once, which runs this setter again and stops at
        /// the null check.
        /// </summary>
        private CalRegTable _selectItem;
        public CalRegTable SelectItem
        {
            get { return _selectItem; }
            set
            {
                SetProperty(ref _selectItem, value);

                if (value == null) return;

                RemoveTableAsync(value.Identifier);
                SelectItem = null;
            }
        }

        private ColumnItem _selectedColumn;
        /// <summary>
        /// Choosing a column item opens its page through ClickedColumnItem, which sets the
        /// selection back to null after pushing the page.
        /// </summary>
        public ColumnItem SelectedColumn
        {
            get { return _selectedColumn; }
            set
            {
                SetProperty(ref _selectedColumn, value);

                if (value != null)
                {
                    ClickedColumnItem(value);
                }
            }
        }

        private bool _hasCollectionParameters;
        public bool HasCollectionParameters
        {
            get { return _hasCollectionParameters; }
            set => SetProperty(ref _hasCollectionParameters, value);
        }

        private bool _hasTableParameters;
        public bool HasTableParameters
        {
            get { return _hasTableParameters; }
            set => SetProperty(ref _hasTableParameters, value);
        }

        /// <summary>
        /// Set by CheckCanContinue: true when readings have started and then have a gap.
        /// </summary>
        private bool _canContinue;
        public bool CanContinue
        {
            get { return _canContinue; }
            set => SetProperty(ref _canContinue, value);
        }

        /// <summary>
        /// Set only when LoadInit reaches its end; an exception while loading leaves it false.
        /// </summary>
        public bool IsLoaded { get; set; } = false;
        #endregion

        #region Commands
        public ICommand AddNewTableCommand { get; set; }
        public ICommand AddNewValueCommand { get; set; }
        public ICommand AddStandardAllRowsCommand { get; set; }
        public ICommand ClearStandardAllRowsCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public Command StartSequentialCommand { get; set; }
        public ICommand ContinueSequentialCommand { get; set; }
        public ICommand FillSMCValuesCommand { get; set; }
        public ICommand FillSMPValuesCommand { get; set; }
        public ICommand CleanSMCValuesCommand { get; set; }
        public ICommand CleanSMPValuesCommand { get; set; }
        public ICommand CalibrationsMessageCommand { get; set; }
        public ICommand TemperatureStandardCommand { get; set; }
        public ICommand HumidityStandardCommand { get; set; }
        public ICommand PressureStandardCommand { get; set; }
        public ICommand ShowSelectStandardsCommand { get; private set; }
        public ICommand ShowDescriptionCommand { get; private set; }
        public ICommand ShowInstrumentDataCommand { get; set; }
        public ICommand ChangeIsFinishedCommand { get; set; }
        public ICommand ChangeInFieldCommand { get; set; }

        public ICommand RemoveTemperatureStandardCommand { get; set; }
        public ICommand RemoveHumidityStandardCommand { get; set; }
        public ICommand RemovePressureStandardCommand { get; set; }
        public ICommand EditRowCommand { get; set; }
        #endregion

        public CollectionDataViewModel(Collection collection)
        {
            CalibrationTypes = new ObservableRangeCollection<CalibrationType>();
            Users = new ObservableRangeCollection<User>();
            Parameters = new ObservableRangeCollection<InstrumentTypeParameter>();

            AddNewTableCommand = new Command(ExecuteAddNewTableCommand);
            AddNewValueCommand = new Command(ExecuteAddNewValueCommand);
            AddStandardAllRowsCommand = new Command(ExecuteAddStandardAllRowsCommand);
            ClearStandardAllRowsCommand = new Command(ExecuteClearStandardAllRowsCommand);
            SaveCommand = new Command(ExecuteSaveCommand);

            // The only command with a CanExecute check, so each action that may add or remove
            // tables or rows calls ChangeCanExecute on it afterwards.
            StartSequentialCommand = new Command(ExecuteStartSequentialCommand, CanExecuteStartSequentialCommand);
            ContinueSequentialCommand = new Command(ExecuteContinueSequentialCommand);
            FillSMCValuesCommand = new Command(ExecuteFillSMCValuesCommand);
            FillSMPValuesCommand = new Command(ExecuteFillSMPValuesCommand);
            CleanSMCValuesCommand = new Command(ExecuteCleanSMCValuesCommand);
            CleanSMPValuesCommand = new Command(ExecuteCleanSMPValuesCommand);

            CalibrationsMessageCommand = new Command(ExecuteCalibrationsMessageCommand);
            TemperatureStandardCommand = new Command(ExecuteTemperatureStandardCommand);
            HumidityStandardCommand = new Command(ExecuteHumidityStandardCommand);
            PressureStandardCommand = new Command(ExecutePressureStandardCommand);
            ShowDescriptionCommand = new Command(ExecuteShowDescription);
            ShowInstrumentDataCommand = new Command(ExecuteShowInstrumentDataCommand);
            ChangeIsFinishedCommand = new Command(ExecuteChangeIsFinishedCommand);
            ChangeInFieldCommand = new Command(ExecuteChangeInFieldCommand);

            RemoveTemperatureStandardCommand = new Command(ExecuteRemoveTemperatureStandardCommand);
            RemoveHumidityStandardCommand = new Command(ExecuteRemoveHumidityStandardCommand);
            RemovePressureStandardCommand = new Command(ExecuteRemovePressureStandardCommand);
            EditRowCommand = new Command<string>(EditRowAsync);
            ShowSelectStandardsCommand = new Command(ExecuteShowSelectStandardsCommand);
            
            // Collection is set before LoadInit, which reads it and, for a stored collection,
            // replaces it with a fresh copy.
            Collection = collection;
            LoadInit();
            SubscribeEvents();
        }

        /// <summary>
        /// Performing an asynchronous initialization.
        /// </summary>
        public async Task InitializeAsync()
        {
            //Se não estiver preenchido o código final, gerar para ser usado
            await SetCode();
        }
        /// <summary>
        /// A parameter's info button passes the parameter's description here as its command
        /// parameter.
        /// </summary>
        private async void ExecuteShowDescription(object obj)
        {
            var message = obj as string;
            await Application.Current.MainPage.DisplayAlert(AppResources.Description, message, "OK");
        }

        #region Methods
        /// <summary>
        /// SelectEnvironmentStandardsPage is opened with one of these three names, and the chosen
        /// band comes back in the message of the same name. The subscriptions stay until
        /// UnsubscribeEvents runs.
        /// </summary>
        public void SubscribeEvents()
        {
            MessagingCenter.Subscribe<SelectEnvironmentStandardsViewModel, StandardBand>(this, "Temperature", (sender, band) =>
            {
                SetTemperatureStandard(band);
            });
            MessagingCenter.Subscribe<SelectEnvironmentStandardsViewModel, StandardBand>(this, "Humidity", (sender, band) =>
            {
                SetHumidityStandard(band);
            });
            MessagingCenter.Subscribe<SelectEnvironmentStandardsViewModel, StandardBand>(this, "Pressure", (sender, band) =>
            {
                SetPressureStandard(band);
            });
        }

        public void UnsubscribeEvents()
        {
            MessagingCenter.Unsubscribe<SelectEnvironmentStandardsViewModel, StandardBand>(this, "Temperature");
            MessagingCenter.Unsubscribe<SelectEnvironmentStandardsViewModel, StandardBand>(this, "Humidity");
            MessagingCenter.Unsubscribe<SelectEnvironmentStandardsViewModel, StandardBand>(this, "Pressure");
        }

        /// <summary>
        /// Se não estiver preenchido o código final, gerar para ser usado
        /// </summary>
        /// <returns></returns>
        private async Task SetCode()
        {
            // The code is asked for only with internet access and no FinalCode yet. A non-blank
            // answer becomes FinalCode, which also refreshes CodeFormated; a blank one leaves it
            // unset.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet && string.IsNullOrWhiteSpace(Collection.FinalCode))
            {
                IsBusy = true;
                var code = await ApiSync.GetCode(App.Token, Collection.InstrumentIdentifier, Collection.ServiceOrderIdentifier);

                if (!string.IsNullOrWhiteSpace(code))
                {
                    Collection.FinalCode = code;
                }

                IsBusy = false;
            }
        }

        /// <summary>
        /// Load data.
        /// </summary>
        void LoadInit()
        {
            try
            {
                // A new collection, with no Identifier yet, takes its field mode from its service
                // order: place 0 or Laboratory means not in the field, and any other place means
                // in the field. ServiceOrder must be set for a new collection.
                if (string.IsNullOrWhiteSpace(Collection.Identifier))
                {
                    if (Collection.ServiceOrder.PlaceExecution == 0 || Collection.ServiceOrder.PlaceExecution == EExecutionPlace.Laboratory)
                        Collection.IsFieldCalibration = false;
                    else
                        Collection.IsFieldCalibration = true;
                }

                using (var conn = new Database().GetConnection())
                {
                    CalibrationTypes.AddRange(CalibrationType.GetCalibrationTypes(conn, App.CurrentUser.UnitId), NotifyCollectionChangedAction.Add);
                    Parameters.AddRange(InstrumentTypeParameter.GetParameters(conn, Collection.Instrument.InstrumentTypeIdentifier, Collection.Instrument.CustomerIdentifier), NotifyCollectionChangedAction.Add);

                    // A stored collection is swapped for a fresh load from GetCollection, so
                    // changes made to the object passed in are not kept. A new collection only
                    // gets its instrument's model, supplier and current sector looked up, each
                    // null when its identifier is blank.
                    if (!string.IsNullOrWhiteSpace(Collection.Identifier))
                    {
                        Collection = Collection.GetCollection(conn, Collection.Identifier);
                    }
                    else
                    {
                        Collection.Instrument.InstrumentModel = !string.IsNullOrWhiteSpace(Collection.Instrument.InstrumentModelIdentifier)
                            ? conn.Table<InstrumentModel>().FirstOrDefault(im => im.Identifier == Collection.Instrument.InstrumentModelIdentifier)
                            : null;
                        Collection.Instrument.Supplier = !string.IsNullOrWhiteSpace(Collection.Instrument.SupplierIdentifier)
                            ? conn.Table<Supplier>().FirstOrDefault(s => s.Identifier == Collection.Instrument.SupplierIdentifier)
                            : null;
                        Collection.Instrument.CurrentSector = !string.IsNullOrWhiteSpace(Collection.Instrument.CurrentSectorIdentifier)
                            ? conn.Table<Sector>().FirstOrDefault(cs => cs.Identifier == Collection.Instrument.CurrentSectorIdentifier)
                            : null;
                    }

                    // When the instrument type has an accreditation area, its performer
                    // identifiers are passed to GetUsers; otherwise null is passed.
                    var accreditationArea = !string.IsNullOrWhiteSpace(Collection.Instrument.InstrumentType?.AccreditationAreaIdentifier)
                        ? conn.Table<AccreditationArea>().FirstOrDefault(cs => cs.Identifier == Collection.Instrument.InstrumentType.AccreditationAreaIdentifier)
                        : null;

                    Users.AddRange(User.GetUsers(conn, App.CurrentUser.UnitId, accreditationArea?.PerformersIdentifiers), NotifyCollectionChangedAction.Add);

                    // A collection with no calibration type gets the unit's first one. A
                    // collection that has a type is matched again by CalibrationTypeIdentifier and
                    // gets null if that type is not in the list.
                    Collection.CalibrationType = Collection.CalibrationType == null
                       ? CalibrationTypes.FirstOrDefault()
                       : CalibrationTypes.FirstOrDefault(ct => ct.Identifier == Collection.CalibrationTypeIdentifier)
                       ;
                    if (Collection.CalibrationType != null)
                        Collection.CalibrationType.Identifier = Collection.CalibrationType?.Identifier;

                    //Se o objeto não existe, criar e preencher dados vindo da tabela de parametros de instrumentos
                    if (string.IsNullOrWhiteSpace(Collection.Identifier))
                    {

                        // A new collection gets one parameter value per definition that is asked
                        // for each calibration or each assay. Each value has a fresh identifier
                        // and the definition's defaults: today when there is no default date,
                        // DefaultNumeric for numeric, DefaultAngle for angle, and null for other
                        // types.
                        Collection.Parameters = new ObservableRangeCollection<CalParameter>();

                        foreach (var p in Parameters.Where(p => p.Solicitation == EParameterSolicitation.ToEachCalibration || p.Solicitation == EParameterSolicitation.ToEachAssay).ToList().Select(param => new CalParameter()
                        {
                            Identifier = Util.GetIdentifier(),
                            Parameter = param,
                            ParameterIdentifier = param.Identifier,
                            ValueText = param.DefaultText,
                            ValueDate = param.DefaultDate ?? DateTime.Today,
                            ValueNumeric = param.ParameterType == EFieldType.Numeric
                                ? param.DefaultNumeric
                                : param.ParameterType == EFieldType.Angle
                                    ? param.DefaultAngle
                                    : null
                        }))
                            Collection.Parameters.Add(p);
                    }
                }

                // These flags decide whether the collection and table parameter sections show,
                // based on the definitions rather than any stored values.
                HasCollectionParameters = Parameters.Any(p => p.Solicitation == EParameterSolicitation.ToEachCalibration || p.Solicitation == EParameterSolicitation.ToEachAssay);
                HasTableParameters = Parameters.Any(p => p.Solicitation == EParameterSolicitation.ToEachBand);
            }
            catch (Exception ex)
            {
                // Any loading error is reported and the rest, including performer and table
                // selection, is skipped.
                Crashes.TrackError(ex);
                return;
            }

            // Keeps the stored performer while it is still among Users, else takes the first user,
            // or null when there are none.
            var performer = Users.FirstOrDefault(u => u.Identifier == Collection.PerformerIdentifier) ?? Users.FirstOrDefault();
            Collection.Performer = performer;

            // The first table, if any, is selected, and CountTable is set so the TablesIsEmpty and
            // TablesIsNotEmpty bindings refresh.
            Collection.SelectedTable = null;

            if (Collection.Tables != null && Collection.Tables.Count > 0)
                Collection.SelectedTable = Collection.Tables[0];

            if (Collection.Tables != null)
            {
                Collection.CountTable = Collection.Tables.Count;

            }

            IsLoaded = true;

            // Announced again so bindings that read through Collection pick up the members filled
            // in above.
            OnPropertyChanged(nameof(Collection));
        }


        /// <summary>
        /// SMC and SMP items open the sequential reading page at that item. Any other item opens
        /// the row editor for the row whose Identifier equals the item's ReferenceId. If no such
        /// row exists, the method returns before clearing SelectedColumn.
        /// </summary>
        private async void ClickedColumnItem(ColumnItem item)
        {

            if (item.Type == EColumnType.SMC || item.Type == EColumnType.SMP)
            {
                // Analytics receives the hash code of the user identifier and the current time,
                // not the identifier itself.
                Analytics.TrackEvent("OPEN-SEQUENTIAL-PAGE", new Dictionary<string, string> { { "USER", App.CurrentUser.Identifier.GetHashCode().ToString() }, { "DATA", DateTimeOffset.Now.ToString() } });
                await App.PushAsync(new SequentialCollectionPage(Collection, item));
            }
            else
            {

                var row = Collection.SelectedTable.Rows.FirstOrDefault(i => i.Identifier == item.ReferenceId);

                if (row == null) return;

                await App.PushAsync(new CalRegRowDataPage(Collection, Collection.SelectedTable, row));
                StartSequentialCommand.ChangeCanExecute();
            }

            SelectedColumn = null;
        }


        /// <summary>
        /// For every row of the selected table, writes the row's reference value into each column
        /// of the given type. Positions are numbered from 1 over the SMC and SMP columns together,
        /// in Index order. With SMC at Index 0, SMP at 1 and SMC at 2, filling SMC writes positions
        /// 1 and 3 and leaves 2. IsFilled is recomputed for each row afterwards.
        /// </summary>
        private void FillValues(EColumnType type)
        {
            if (Collection.SelectedTable == null) return;

            foreach (var row in Collection.SelectedTable.Rows)
            {
                var columNumber = 1;

                foreach (var column in Collection.SelectedTable.Table.Columns.Where(c => c.Type == EColumnType.SMC || c.Type == EColumnType.SMP).OrderBy(c => c.Index).ToList())
                {
                    if (column.Type == type) row.SetValue(columNumber, row.ReferenceValue);
                    columNumber++;
                }

                row.SetIsFilled(Collection.SelectedTable.Table.Columns);
            }
        }

        /// <summary>
        /// Uses the same numbering as FillValues but writes null; a table must be selected.
        /// </summary>
        private void CleanValues(EColumnType type)
        {
            foreach (var row in Collection.SelectedTable.Rows)
            {
                var columNumber = 1;

                foreach (var column in Collection.SelectedTable.Table.Columns.Where(c => c.Type == EColumnType.SMC || c.Type == EColumnType.SMP).OrderBy(c => c.Index).ToList())
                {
                    if (column.Type == type) row.SetValue(columNumber, null);
                    columNumber++;
                }

                row.SetIsFilled(Collection.SelectedTable.Table.Columns);
            }
        }


        /// <summary>
        /// Asks for confirmation, naming the table, before Collection.RemoveTable; an unknown
        /// identifier does nothing. For a known table, the sequential command is refreshed whether
        /// or not removal was confirmed.
        /// </summary>
        public async Task RemoveTableAsync(string identifier)
        {
            var item = Collection.Tables.FirstOrDefault(i => i.Identifier == identifier);

            if (item == null) return;

            if (await Application.Current.MainPage.DisplayAlert(AppResources.Remove, string.Format(AppResources.RemoveTable, item.NameFormated), AppResources.Remove, AppResources.Cancel))
            {
                Collection.RemoveTable(item);
            }

            StartSequentialCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Opens the row editor for the selected table's row with this identifier; an unknown
        /// identifier does nothing.
        /// </summary>
        public async void EditRowAsync(string identifier)
        {

            var row = Collection.SelectedTable.Rows.FirstOrDefault(i => i.Identifier == identifier);

            if (row == null) return;

            Analytics.TrackEvent("OPEN-FULL-LINE-IN-HEADER",
                   new Dictionary<string, string> { { "USER", App.CurrentUser.Identifier.GetHashCode().ToString() }, { "DATA", DateTimeOffset.Now.ToString() } });
            await App.PushAsync(new CalRegRowDataPage(Collection, Collection.SelectedTable, row));
            StartSequentialCommand.ChangeCanExecute();
        }



        /// <summary>
        /// Offers, for one row, either individual standards or a standard band; cancelling does
        /// nothing. The columns passed are the Index values of the SMC and SMP columns, not the
        /// 1-based positions FillValues uses.
        /// </summary>
        public async Task SelectStandardAsync(string identifier)
        {

            var row = Collection.SelectedTable.Rows.FirstOrDefault(i => i.Identifier == identifier);

            if (row == null) return;

            var columns = Collection.SelectedTable.Table.Columns.Where(c => c.Type == EColumnType.SMC || c.Type == EColumnType.SMP).Select(c => c.Index).ToList();

            var action = await Application.Current.MainPage.DisplayActionSheet(
                AppResources.Standards,
                AppResources.Cancel,
                null,
                new string[] { AppResources.SelectStandard, AppResources.SelectBand }
                );

            if (action == AppResources.SelectStandard)
                await App.PushAsync(new SelectStandardsPage(Collection, Collection.SelectedTable, columns, new List<CalRegRow> { row }));
            else if (action == AppResources.SelectBand)
                await App.PushAsync(new SelectStandardBandsPage(Collection, Collection.SelectedTable, columns, new List<int> { row.RowIndex }));

        }

        /// <summary>
        /// After confirmation, removes the row and drops its entry from every standard band. It
        /// then renumbers the remaining rows 0, 1, 2 in list order and moves the band entries of
        /// rows after the removed one to their new index. Removing index 1 from rows 0, 1 and 2
        /// makes row 2 become 1 and moves a band's entry at key 2 to key 1.
        /// </summary>
        public async Task RemoveRowAsync(string identifier)
        {
            var item = Collection.SelectedTable.Rows.FirstOrDefault(i => i.Identifier == identifier);

            if (item == null) return;

            if (await Application.Current.MainPage.DisplayAlert(AppResources.Remove, string.Format(AppResources.RemoveRow, item.ReferenceValueHeader), AppResources.Remove, AppResources.Cancel))
            {
                Collection.SelectedTable.Rows.Remove(item);
                var rowIndex = item.RowIndex;
                foreach (var band in Collection.SelectedTable.StandardBands)
                {
                    band.Indexes.Remove(rowIndex);
                }
                var newIndex = 0;
                foreach (var row in Collection.SelectedTable.Rows)
                {
                    if (row.RowIndex > rowIndex)
                    {
                        foreach (var band in Collection.SelectedTable.StandardBands)
                        {
                            // A band assigned to only some rows holds no entry for the others, and
                            // has nothing to move for them.
                            if (!band.Indexes.TryGetValue(row.RowIndex, out var rowValues))
                                continue;
                            band.Indexes.Remove(row.RowIndex);
                            band.Indexes[newIndex] = rowValues;
                        }
                    }
                    // Every row is renumbered, so indexes stay 0-based without gaps;
                    // ExecuteAddNewValueCommand relies on this when it uses the row count as the
                    // next index.
                    row.RowIndex = newIndex;
                    newIndex++;
                }
            }

            StartSequentialCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Rebuilds the layout from scratch. Each parameter gets a name label and a row holding an
        /// input bound to the value field that fits its type, plus an info button when it has a
        /// description. A type outside the switch gets a row with no input, and item.Parameter must
        /// be set.
        /// </summary>
        public void LoadParameters(IEnumerable<CalParameter> parameters, StackLayout layout)
        {
            layout.Children.Clear();

            foreach (var item in parameters)
            {
                var label = new Label
                {
                    Text = item.Parameter.Name,
                    Style = (Style)Application.Current.Resources["LabelSubtitle"],
                    Margin = new Thickness(0, 0, 0, 0),
                };

                var sl = new StackLayout
                {
                    Spacing = 0,
                    Margin = new Thickness(0, 0, 0, 8),
                    Orientation = StackOrientation.Horizontal
                };

                layout.Children.Add(label);

                switch (item.Parameter.ParameterType)
                {
                    case EFieldType.Numeric:
                        sl.Children.Add(CreateNumericField(item));
                        break;
                    case EFieldType.Angle:
                        sl.Children.Add(CreateAngleField(item));
                        break;
                    case EFieldType.Text:
                        sl.Children.Add(CreateTextField(item));
                        break;
                    case EFieldType.Date:
                        sl.Children.Add(CreateDateField(item));
                        break;
                    case EFieldType.List:
                        sl.Children.Add(CreateListField(item));
                        break;
                }

                //Adicionando o botão para descrição de campo
                var bttn = new ImageButton
                {
                    Margin = new Thickness(8, 0, 0, 0),
                    Source = "ic_information",
                    BackgroundColor = Color.Transparent,
                    Command = ShowDescriptionCommand,
                    CommandParameter = item.Parameter.Description
                };
                if (!string.IsNullOrWhiteSpace(item.Parameter.Description))
                {
                    sl.Children.Add(bttn);
                }

                layout.Children.Add(sl);
            }
        }

        private Entry CreateNumericField(CalParameter parameter)
        {
            var entry = new CustomEntry
            {
                Keyboard = Keyboard.Numeric,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Text passes through NullableDecimalConverter into ValueNumeric in both directions.
            entry.SetBinding(Entry.TextProperty, path: "ValueNumeric", mode: BindingMode.TwoWay, converter: new Helpers.NullableDecimalConverter());
            entry.BindingContext = parameter;
            entry.BackgroundColor = Color.FromHex("#FCFCFC");
            entry.TextColor = Color.Black;
            return entry;
        }

        private AngleText CreateAngleField(CalParameter parameter)
        {
            var entry = new AngleText();
            // Angles are stored in ValueNumeric, like numeric values.
            entry.SetBinding(AngleText.ValueProperty, path: "ValueNumeric");
            entry.BindingContext = parameter;
            return entry;
        }
        private Entry CreateTextField(CalParameter parameter)
        {
            var entry = new Entry
            {
                Keyboard = Keyboard.Default,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            entry.SetBinding(Entry.TextProperty, path: "ValueText");
            entry.BindingContext = parameter;
            return entry;
        }
        private DatePicker CreateDateField(CalParameter parameter)
        {
            var picker = new DatePicker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            picker.SetBinding(DatePicker.DateProperty, path: "ValueDate");
            picker.BindingContext = parameter;
            return picker;
        }

        private Picker CreateListField(CalParameter parameter)
        {
            var picker = new Picker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Items is a semicolon-separated list; empty entries are dropped and the rest trimmed,
            // so "A; B;;C " gives A, B and C. An entry of spaces alone survives the split and
            // becomes an empty choice. The choice is stored as text in ValueText.
            var itens = parameter.Parameter.Items.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            for (int i = 0; i < itens.Count; i++)
            {
                itens[i] = itens[i].Trim();
            }

            picker.ItemsSource = itens;

            picker.SetBinding(Picker.SelectedItemProperty, path: "ValueText");
            picker.BindingContext = parameter;
            return picker;
        }

        /// <summary>
        /// Recomputes HasStandards on each row of the selected table from its standard bands; does
        /// nothing with no tables or no selection.
        /// </summary>
        public void SetHasStandard()
        {
            if (!Collection.TablesIsNotEmpty || Collection.SelectedTable == null) return;
            foreach (var row in Collection.SelectedTable.Rows)
            {
                row.SetHasStandards(Collection.SelectedTable.StandardBands.ToList());
            }

        }

        /// <summary>
        /// Scans rows in order over positions 1 to n of the SMC and SMP columns. Once any value has
        /// been seen, a later empty position counts as a gap, even in a later row, and only then is
        /// CanContinue true. With two positions, rows [5, 6] and [7, empty] give true, while all
        /// filled, all empty, or [empty, 5] give false. Without a selected table, CanContinue keeps
        /// its value.
        /// </summary>
        public void CheckCanContinue()
        {
            var hasStarted = false;
            var isInterupted = false;

            if (Collection.SelectedTable == null) return;
            var countSMCorSMP = Collection.SelectedTable.Table.Columns.Count(c => c.Type == EColumnType.SMC || c.Type == EColumnType.SMP);

            foreach (var row in Collection.SelectedTable.Rows)
            {
                for (int i = 1; i <= countSMCorSMP; i++)
                {
                    if (row.GetValue(i).HasValue) hasStarted = true;
                    if (!row.GetValue(i).HasValue && hasStarted) isInterupted = true;
                }
            }

            CanContinue = isInterupted && hasStarted;
        }


        /// <summary>
        /// The page is told which reading it is for; the choice returns through the message of the
        /// same name subscribed in SubscribeEvents.
        /// </summary>
        private async Task SelectTemperatureStandard()
        {
            await App.PushAsync(new SelectEnvironmentStandardsPage("Temperature"));
        }
        private async Task SelectHumidityStandard()
        {
            await App.PushAsync(new SelectEnvironmentStandardsPage("Humidity"));
        }
        private async Task SelectPressureStandard()
        {
            await App.PushAsync(new SelectEnvironmentStandardsPage("Pressure"));
        }

        /// <summary>
        /// A null band clears both the object and the stored identifier, so the next save drops the
        /// link; the humidity and pressure setters below work the same way.
        /// </summary>
        private void SetTemperatureStandard(StandardBand band)
        {
            if (band != null)
            {
                Collection.TemperatureStandard = band;
                Collection.TemperatureStandardIdentifier = band.Identifier;
            }
            else
            {
                Collection.TemperatureStandard = null;
                Collection.TemperatureStandardIdentifier = null;
            }
        }
        private void SetHumidityStandard(StandardBand band)
        {
            if (band != null)
            {
                Collection.HumidityStandard = band;
                Collection.HumidityStandardIdentifier = band.Identifier;
            }
            else
            {
                Collection.HumidityStandard = null;
                Collection.HumidityStandardIdentifier = null;
            }
        }
        private void SetPressureStandard(StandardBand band)
        {
            if (band != null)
            {
                Collection.PressureStandard = band;
                Collection.PressureStandardIdentifier = band.Identifier;
            }
            else
            {
                Collection.PressureStandard = null;
                Collection.PressureStandardIdentifier = null;
            }
        }

        async void ExecuteShowSelectStandardsCommand(object obj)
        {
            await App.PushAsync(new CalStandardBandsPage(Collection));
        }
        /// <summary>
        /// After confirmation, clears the stored identifier and the object; the other two remove
        /// commands do the same for their reading.
        /// </summary>
        async void ExecuteRemovePressureStandardCommand()
        {
            var removeIsOk = await Application.Current.MainPage.DisplayAlert(AppResources.AtmosphericPressure, AppResources.MsgRemoveStandard, AppResources.ActionRemove, AppResources.ActionKeep);
            if (!removeIsOk) return;

            Collection.PressureStandardIdentifier = null;
            Collection.PressureStandard = null;
        }
        async void ExecuteRemoveHumidityStandardCommand()
        {
            var removeIsOk = await Application.Current.MainPage.DisplayAlert(AppResources.Humidity, AppResources.MsgRemoveStandard, AppResources.ActionRemove, AppResources.ActionKeep);
            if (!removeIsOk) return;

            Collection.HumidityStandardIdentifier = null;
            Collection.HumidityStandard = null;
        }
        async void ExecuteRemoveTemperatureStandardCommand()
        {
            var removeIsOk = await Application.Current.MainPage.DisplayAlert(AppResources.TemperatureC, AppResources.MsgRemoveStandard, AppResources.ActionRemove, AppResources.ActionKeep);
            if (!removeIsOk) return;

            Collection.TemperatureStandardIdentifier = null;
            Collection.TemperatureStandard = null;
        }

        /// <summary>
        /// These manual toggles are not written to the database until the save command runs.
        /// </summary>
        void ExecuteChangeInFieldCommand(object obj)
        {
            Collection.IsFieldCalibration = !Collection.IsFieldCalibration;
        }
        void ExecuteChangeIsFinishedCommand(object obj)
        {
            Collection.IsFinished = !Collection.IsFinished;
        }
        async void ExecuteShowInstrumentDataCommand()
        {
            await App.PushAsync(new ShowInstrumentDataPage(Collection.Instrument));
        }


        /// <summary>
        /// Command que chama a criação de uma coleta via bucas sequencias
        /// </summary>
        public async void ExecuteStartSequentialCommand()
        {
            await App.PushAsync(new SequentialCollectionPage(Collection, null));
        }
        /// <summary>
        /// Command que chama a criação de uma coleta via bucas sequencias
        /// </summary>
        public async void ExecuteContinueSequentialCommand()
        {
            await App.PushAsync(new SequentialCollectionPage(Collection, null));
        }

        /// <summary>
        /// Needs tables, a selected table and at least one row in it.
        /// </summary>
        public bool CanExecuteStartSequentialCommand() => (Collection.TablesIsNotEmpty && Collection.SelectedTable != null && Collection.SelectedTable.Rows.Any());

        /// <summary>
        /// A calibration type is required before a table can be added; the parameter definitions
        /// are passed to the table page.
        /// </summary>
        public async void ExecuteAddNewTableCommand()
        {

            if (Collection.CalibrationType == null)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.SelectCalibrationType, "OK");
                return;
            }

            await App.PushAsync(new SelectCalRegTablePage(Collection, Parameters));
            StartSequentialCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Prepares a reference-0 row placed after the existing ones, with RowIndex set to the
        /// current row count, and opens the reference value page with it. The row is not added to
        /// the table in this method.
        /// </summary>
        public async void ExecuteAddNewValueCommand()
        {

            var reference = new CalRegRow
            {
                ReferenceValue = 0,
                RowIndex = Collection.SelectedTable.Rows.Count,
                Table = Collection.SelectedTable,
                TableIdentifier = Collection.SelectedTable.Identifier
            };

            await App.PushAsync(new ReferenceValuePage(reference, Collection.SelectedTable));
            StartSequentialCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Offers standards or a band for every row. The standards page gets the row objects and
        /// the band page their RowIndex values, both with the Index values of the SMC and SMP
        /// columns.
        /// </summary>
        public async void ExecuteAddStandardAllRowsCommand()
        {

            var columns = Collection.SelectedTable.Table.Columns.Where(c => c.Type == EColumnType.SMC || c.Type == EColumnType.SMP).Select(c => c.Index).ToList();
            var rows = Collection.SelectedTable.Rows.Select(r => r.RowIndex).ToList();

            var action = await Application.Current.MainPage.DisplayActionSheet(
                AppResources.Standards,
                AppResources.Cancel,
                null,
                new string[] { AppResources.SelectStandard, AppResources.SelectBand }
                );

            if (action == AppResources.SelectStandard)
                await App.PushAsync(new SelectStandardsPage(Collection, Collection.SelectedTable, columns, Collection.SelectedTable.Rows.ToList()));
            else if (action == AppResources.SelectBand)
                await App.PushAsync(new SelectStandardBandsPage(Collection, Collection.SelectedTable, columns, rows));
        }

        /// <summary>
        /// After confirmation, empties the table's standard bands and marks every row as having
        /// none; the readings stay.
        /// </summary>
        public async void ExecuteClearStandardAllRowsCommand()
        {
            if (!await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.RemoveStandards, AppResources.Remove, AppResources.Cancel))
                return;

            Collection.SelectedTable.StandardBands.Clear();
            foreach (var item in Collection.SelectedTable.Rows)
            {
                item.HasStandards = false;
            }
        }

        /// <summary>
        /// Set once the save has run.
        /// </summary>
        public bool isSave;
        /// <summary>
        /// Saves by rewrite: the collection's stored tables are flagged removed, and the parameter,
        /// standard band and row records of the collection and its tables are deleted. Everything
        /// in memory is then inserted again. A new collection first gets a fresh identifier. The
        /// collection is marked unsynced and not validated and the instrument's Collections count
        /// is refreshed. Then "UPDATE" is sent and the page is popped.
        /// </summary>
        public async void ExecuteSaveCommand()
        {
            await Task.Delay(300);
            using (var conn = new Database().GetConnection())
            {
                // se a coleta não existe, gera um novo identificador
                if (string.IsNullOrWhiteSpace(Collection.Identifier))
                {
                    Collection.Identifier = Util.GetIdentifier();
                    Helpers.Util.TrackEvent("COLLECTION-BY-USER-UNIT", null);
                }

                Collection.IsSynced = false;
                // Tables are only flagged, so the subqueries that follow still find them; deleting
                // the tables first would leave their rows, bands and parameters behind.
                var sql = $"update cal_reg_tables set Removed=1 where CollectionIdentifier=?";
                conn.Execute(sql, Collection.Identifier);
                sql = $"delete from cal_parameters where CollectionIdentifier=?";
                conn.Execute(sql, Collection.Identifier);
                sql = $"delete from cal_parameters where TableIdentifier in (select t.Identifier from cal_reg_tables t where CollectionIdentifier=?)";
                conn.Execute(sql, Collection.Identifier);
                sql = $"delete from cal_standard_bands where TableIdentifier in (select t.Identifier from cal_reg_tables t where CollectionIdentifier=?)";
                conn.Execute(sql, Collection.Identifier);
                sql = $"delete from cal_reg_rows where TableIdentifier in (select t.Identifier from cal_reg_tables t where CollectionIdentifier=?)";
                conn.Execute(sql, Collection.Identifier);

                Collection.InstrumentIdentifier = Collection.Instrument.Identifier;
                Collection.StatusValidate = DormeTo.Coletor.Enums.EStatusColectValidate.NOTVALIDATE;
                try
                {
                    // If Performer is null, the exception is reported and the save goes on with
                    // the performer and order identifiers already on the collection.
                    Collection.CalibrationTypeIdentifier = Collection.CalibrationType?.Identifier;
                    Collection.PerformerIdentifier = Collection.Performer.Identifier;
                    // ServiceOrderIdentifier is kept only while the ServiceOrder object is set.
                    Collection.ServiceOrderIdentifier = Collection.ServiceOrder != null ? Collection.ServiceOrderIdentifier : null;
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }

                conn.InsertOrReplace(Collection);
                // Collections on the instrument row becomes the number of its unsynced,
                // non-removed collections.
                conn.Execute("update instruments set Collections=(select count(Identifier) from collections where InstrumentIdentifier=? and Removed=0 and IsSynced=0) where Identifier=?", Collection.Instrument.Identifier, Collection.Instrument.Identifier);
                // salva parâmetros de coleta
                foreach (var item in Collection.Parameters)
                {
                    item.CollectionIdentifier = Collection.Identifier;
                    item.Removed = false;
                    conn.Insert(item);
                }
                // salva tabelas de coleta
                foreach (var table in Collection.Tables)
                {
                    table.CollectionIdentifier = Collection.Identifier;
                    table.Removed = false;
                    // Tables still in memory are written back with Removed false, while tables
                    // removed in memory stay flagged as removed by the update above.
                    conn.InsertOrReplace(table);
                    //Salva os parametros de cada tabela de coleta
                    foreach (var parameter in table.Parameters)
                    {
                        parameter.Removed = false;
                        conn.Insert(parameter);
                    }
                    //Salva os padrões de cada tabela
                    foreach (var band in table.StandardBands)
                    {
                        band.SetRowsColumns();
                        band.Removed = false;
                        conn.Insert(band);
                    }
                    //Salva as linhas da tabela
                    foreach (var row in table.Rows)
                    {
                        row.Removed = false;
                        // Rows are tied to their table before being inserted.
                        row.TableIdentifier = table.Identifier;
                        conn.Insert(row);
                    }
                }

                foreach (var item in Collection.ReadLogs)
                {
                    item.CollectionIdentifier = Collection.Identifier;
                    conn.Insert(item);
                }
            }
            // Pages subscribed to "UPDATE" from this type, such as SamplesPage, reload their
            // lists.
            MessagingCenter.Send(this, "UPDATE");
            isSave = true;
            App.PopAsync();
        }

        /// <summary>
        /// After each fill or clear, CanContinue is recomputed and the grouped column list rebuilt.
        /// </summary>
        public void ExecuteFillSMCValuesCommand()
        {
            FillValues(EColumnType.SMC);
            CheckCanContinue();
            Collection.UpdateValuesList();
        }
        public void ExecuteFillSMPValuesCommand()
        {
            FillValues(EColumnType.SMP);
            CheckCanContinue();
            Collection.UpdateValuesList();
        }
        public void ExecuteCleanSMCValuesCommand()
        {
            CleanValues(EColumnType.SMC);
            CheckCanContinue();
            Collection.UpdateValuesList();
        }
        public void ExecuteCleanSMPValuesCommand()
        {
            CleanValues(EColumnType.SMP);
            CheckCanContinue();
            Collection.UpdateValuesList();
        }
        /// <summary>
        /// Shows the calibration message stored on the instrument's customer; Instrument.Customer
        /// must be loaded.
        /// </summary>
        public async void ExecuteCalibrationsMessageCommand()
        {
            await (Application.Current.MainPage as MainPage).DisplayAlert(null, Collection.Instrument.Customer.CalibrationsMessage, "Ok");
        }
        public async void ExecuteTemperatureStandardCommand()
        {
            await SelectTemperatureStandard();
        }
        public async void ExecuteHumidityStandardCommand()
        {
            await SelectHumidityStandard();
        }
        public async void ExecutePressureStandardCommand()
        {
            await SelectPressureStandard();
        }
        #endregion
    }
}
