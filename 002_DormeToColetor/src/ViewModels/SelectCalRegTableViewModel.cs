/*
 * Backs a page where the user picks calibration register tables to add to a Collection.
 * InitializeAsync loads the candidate tables once from SQLite into _availableTables and fills the
 * bound Tables list. Selection, search and the show-all command then rebuild Tables from either
 * that full list or _filterByEPR, the subset sharing one revision identifier, re-marking IsFirst
 * and IsLast on the ends each time. ExecuteSelectTableCommand turns the chosen items into
 * collection tables with rows and parameters, appends them to Collection.Tables with increasing
 * Sequence values and pops the page. InitializeAsync must run before the other members have
 * anything to show, because every filter reads _availableTables.
 */
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DormeTo.Coletor.ViewModels
{
    [Preserve(AllMembers = true)]
    public class SelectCalRegTableViewModel : BaseViewModel
    {
        #region Private properties

        /// <summary>
        /// Every table returned for the instrument, calibration type and customer; loaded once,
        /// because InitializeAsync returns early as soon as this list holds anything.
        /// </summary>
        List<CalRegTable> _availableTables;
        /// <summary>
        /// Subset of _availableTables whose ERevisionIdentifier matches a reference table; its
        /// items are the same objects, so IsFirst and IsLast flags set through one list show up in
        /// the other.
        /// </summary>
        List<CalRegTable> _filterByEPR;
        Collection _collection;
        readonly string _searchText;
        /// <summary>
        /// Checked by ExecuteSelectionTableCommand: while false, a non-empty selection narrows the
        /// list by revision.
        /// </summary>
        bool _filterEpr;
        /// <summary>
        /// Chooses which source SearchExecute filters: true for _availableTables, false for
        /// _filterByEPR.
        /// </summary>
        bool _showAll;
        ObservableRangeCollection<object> _selectedItems;
        CalRegTable _selectedItem;

        #endregion

        #region Public properties

        public Collection Collection
        {
            get { return _collection; }
            set { SetProperty(ref _collection, value); }
        }

        public string SearchText
        {
            get { return _searchText; }
            // The setter does not store the text; it re-runs the search against the current source
            // list at once.
            set { SearchExecute(value); }
        }

        public bool ShowAll
        {
            get { return _showAll; }
            set { SetProperty(ref _showAll, value); }
        }

        public ObservableRangeCollection<object> SelectedItems
        {
            get { return _selectedItems; }
            set { SetProperty(ref _selectedItems, value); }
        }

        public CalRegTable SelectedItem
        {
            get { return _selectedItem; }
            set { SetProperty(ref _selectedItem, value); }
        }

        public ObservableCollection<InstrumentTypeParameter> Parameters { get; set; }
        public ObservableRangeCollection<CalRegTable> _tables;

        public ObservableRangeCollection<CalRegTable> Tables
        {
            get { return _tables; }
            set { SetProperty(ref _tables, value); }
        }

        public Command SelectTableCommand { get; set; }
        public Command SelectionCommand { get; set; }

        public ICommand ShowAllCommand { get; set; }

        #endregion

        #region Public Constructors

        public SelectCalRegTableViewModel(Collection collection, ObservableCollection<InstrumentTypeParameter> parameters)
        {
            SelectTableCommand = new Command(ExecuteSelectTableCommand);
            SelectionCommand = new Command(ExecuteSelectionTableCommand);
            ShowAllCommand = new Command(ShowAllExecute);
            Collection = collection;
            Parameters = parameters;
            _availableTables = new List<CalRegTable>();
            _filterEpr = false;
            ShowAll = true;
            _filterByEPR = new List<CalRegTable>();
            SelectedItems = new ObservableRangeCollection<object>();
            Tables = new ObservableRangeCollection<CalRegTable>();
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Loads candidates on a worker thread and fills Tables. When the collection already holds
        /// tables, only candidates sharing the revision of its first table are shown and ShowAll is
        /// cleared, so later searches stay inside that revision.
        /// </summary>
        public override async Task InitializeAsync()
        {
            if (_availableTables.Any())
            {
                return;
            }

            await Task.Run(async () =>
            {
                // The connection is disposed before any list is handed to the main thread.
                using (SQLiteConnection conn = new Database().GetConnection())
                {
                    _availableTables = CalRegTable.GetCalibrationTables(conn, Collection.Instrument, Collection.CalibrationType.Identifier, Collection.Instrument.CustomerIdentifier);
                }

                if (_availableTables.Any())
                {
                    _availableTables.First().IsFirst = true;
                    _availableTables.Last().IsLast = true;
                }

                // Tables is bound to the list view, so it is changed on the main thread.
                if (Tables.Any())
                {
                    await Device.InvokeOnMainThreadAsync(() => Tables.Clear());
                }

                if (Collection.Tables.Any())
                {
                    // The revision of the collection's first table decides which candidates stay
                    // visible.
                    _filterByEPR = _availableTables.Where(at => at.Table.ERevisionIdentifier == Collection.Tables.First().Table.ERevisionIdentifier).ToList();
                    if (_filterByEPR.Any())
                    {
                        _filterByEPR.First().IsFirst = true;
                        _filterByEPR.Last().IsLast = true;
                    }

                    _filterEpr = true;
                    ShowAll = false;
                    await Device.InvokeOnMainThreadAsync(() => Tables.AddRange(_filterByEPR, NotifyCollectionChangedAction.Add));
                    return;
                }

                await Device.InvokeOnMainThreadAsync(() => Tables.AddRange(_availableTables, NotifyCollectionChangedAction.Add));
            });
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Restores the full candidate list: clears end flags left by earlier filters, re-marks the
        /// ends of _availableTables and rebuilds Tables.
        /// </summary>
        private async void ShowAllExecute()
        {
            _availableTables.ForEach(t => { t.IsFirst = t.IsLast = false; });
            if (_availableTables.Any())
            {
                _availableTables.First().IsFirst = true;
                _availableTables.Last().IsLast = true;
            }
            ShowAll = true;
            _filterEpr = true;
            if (Tables.Any())
            {
                Tables.Clear();
            }
            Tables.AddRange(_availableTables, NotifyCollectionChangedAction.Add);
            // After a 100 ms pause, change notice for SelectedItems is raised again so bindings
            // re-read the selection against the rebuilt list.
            await Task.Delay(100);
            OnPropertyChanged("SelectedItems");
        }

        /// <summary>
        /// Narrows Tables to candidates whose revision equals that of the first selected item; e.g.
        /// selecting a rev 2 table hides every rev 1 table. Selected items come from Tables, which
        /// is built from _availableTables, so the first selected item matches itself and
        /// _filterByEPR holds at least that entry before First and Last are used.
        /// </summary>
        private async void FilterByEProcedure()
        {
            _filterEpr = true;
            ShowAll = false;
            var selectedTables = SelectedItems.Select(b => (CalRegTable)b).ToList();
            _filterByEPR = _availableTables.Where(at => at.Table.ERevisionIdentifier == selectedTables.First().Table.ERevisionIdentifier).ToList();
            _filterByEPR.First().IsFirst = true;
            _filterByEPR.Last().IsLast = true;
            if (Tables.Any())
            {
                Tables.Clear();
            }

            Tables.AddRange(_filterByEPR, NotifyCollectionChangedAction.Add);
            await Task.Delay(100);
            OnPropertyChanged("SelectedItems");
        }

        /// <summary>
        /// Runs on each selection change. The first non-empty selection while unfiltered narrows by
        /// revision; clearing the selection resets _filterEpr and ShowAll and shows every candidate
        /// again. Any other change leaves Tables as it is.
        /// </summary>
        private void ExecuteSelectionTableCommand(object obj)
        {

            if (!_filterEpr && SelectedItems.Any())
            {
                FilterByEProcedure();
                return;
            }

            if (!SelectedItems.Any())
            {
                _filterEpr = false;
                ShowAll = true;
                _availableTables.ForEach(t => { t.IsFirst = t.IsLast = false; });
                if (_availableTables.Any())
                {
                    _availableTables.First().IsFirst = true;
                    _availableTables.Last().IsLast = true;
                }

                if (Tables.Any())
                {
                    Tables.Clear();
                }
                Tables.AddRange(_availableTables, NotifyCollectionChangedAction.Add);
            }
        }

        /// <summary>
        /// Rebuilds Tables from the current source list, keeping items whose Name, NameFormated or
        /// Band.NameFormated contains the text, case-insensitively. Null or blank text becomes an
        /// empty string, which every name contains, so the whole source list is shown.
        /// </summary>
        private void SearchExecute(string search)
        {
            // Nothing loaded yet means nothing to filter, and Tables is left untouched.
            if (!_availableTables.Any())
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(search))
            {
                search = "";
            }

            search = search.ToLower();

            if (Tables.Any())
            {
                Tables.Clear();
            }

            if (!ShowAll)
            {
                var filteredByEpr1 = _filterByEPR.Where(t => t.Name.ToLower().Contains(search) || t.NameFormated.ToLower().Contains(search) || t.Band.NameFormated.ToLower().Contains(search)).ToList();

                if (filteredByEpr1.Any())
                {
                    // Flags are reset first because the same objects may still carry ends marked
                    // by an earlier, wider list.
                    filteredByEpr1.ForEach(sr =>
                    {
                        sr.IsLast = false;
                        sr.IsFirst = false;
                    });

                    filteredByEpr1.First().IsFirst = true;
                    filteredByEpr1.Last().IsLast = true;
                }

                Tables.AddRange(filteredByEpr1, NotifyCollectionChangedAction.Add);
                return;
            }

            var filterd = _availableTables.Where(t => t.Name.ToLower().Contains(search) || t.NameFormated.ToLower().Contains(search) || t.Band.NameFormated.ToLower().Contains(search)).ToList();

            if (filterd.Any())
            {
                filterd.ForEach(sr =>
                {
                    sr.IsLast = false;
                    sr.IsFirst = false;
                });

                filterd.First().IsFirst = true;
                filterd.Last().IsLast = true;
            }

            Tables.AddRange(filterd, NotifyCollectionChangedAction.Add);
        }

        /// <summary>
        /// Adds the selected items to the collection. An empty selection only shows an alert; when
        /// ValidMultiSelection returns true, the user must confirm before anything is added.
        /// </summary>
        public async void ExecuteSelectTableCommand()
        {
            var selectedTables = SelectedItems.Select(b => (CalRegTable)b).ToList();

            if (selectedTables.Count == 0)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.SelectTables, AppResources.Ok);
                return;
            }

            if (ValidMultiSelection(selectedTables))
            {
                bool answer = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.SelectEPRDistinct, AppResources.Continue, AppResources.Cancel);
                if (!answer)
                {
                    return;
                }
            }

            // Numbering continues from the highest existing Sequence; e.g. existing 1 and 3 give
            // new tables 4, 5 and so on, and an empty collection starts at 1.
            var sequence = Collection.Tables.Count == 0 ? 0 : Collection.Tables.OrderByDescending(t => t.Sequence).FirstOrDefault().Sequence;
            List<RegColumn> columns = new List<RegColumn>();
            List<RegRow> rows = new List<RegRow>();

            using (SQLiteConnection connection = new Database().GetConnection())
            {
                // Columns and rows for all selected tables are read in one query per kind, then
                // split per table by TableIdentifier below.
                var selectedRegTables = selectedTables.Select(t => t.Table).ToList();
                columns = RegColumn.GetColumnsByTables(connection, selectedRegTables);
                rows = RegRow.GetRowsByTables(connection, selectedRegTables);
            }

            foreach (var table in selectedTables)
            {
                sequence++;
                table.Sequence = sequence;
                table.Rows = new ObservableRangeCollection<CalRegRow>();
                table.Parameters = new ObservableRangeCollection<CalParameter>();
                table.StandardBands = new ObservableRangeCollection<CalStandardBand>();
                table.Table.Columns = columns.Where(c => c.TableIdentifier == table.TableIdentifier).ToList();
                table.Table.Rows = rows.Where(r => r.TableIdentifier == table.TableIdentifier).ToList();

                // Tables whose band has no references take their rows from the table definition;
                // otherwise one row per band reference is built.
                if (table.Band.References == null || !table.Band.References.Any())
                {
                    SetTableRows(table);
                }
                else
                {
                    SetBandRows(table);
                }

                // Each parameter marked ToEachBand gets one CalParameter per table. The date falls
                // back to today; the numeric value takes DefaultNumeric for Numeric, DefaultAngle
                // for Angle and null for other types.
                foreach (var parameter in Parameters.Where(p => p.Solicitation == EParameterSolicitation.ToEachBand).ToList())
                {
                    var param = new CalParameter
                    {
                        Identifier = Util.GetIdentifier(),
                        TableIdentifier = table.Identifier,
                        Parameter = parameter,
                        ParameterIdentifier = parameter.Identifier,
                        ValueText = parameter.DefaultText,
                        ValueDate = parameter.DefaultDate ?? DateTime.Today,
                        ValueNumeric = parameter.ParameterType == EFieldType.Numeric ? parameter.DefaultNumeric : parameter.ParameterType == EFieldType.Angle ? parameter.DefaultAngle : null
                    };

                    table.Parameters.Add(param);
                }

                Collection.Tables.Add(table);
                // End flags are recomputed over the whole collection after each addition, then
                // Collection.Tables is assigned a fresh collection holding the same items.
                Collection.Tables.ForEach(sr =>
                {
                    sr.IsLast = false;
                    sr.IsFirst = false;
                });

                Collection.Tables.First().IsFirst = true;
                Collection.Tables.Last().IsLast = true;
                Collection.Tables = new ObservableRangeCollection<CalRegTable>(Collection.Tables.ToList());
            }

            // The first table becomes the selected one only when none is selected yet.
            if (Collection.SelectedTable == null)
            {
                Collection.SelectedTable = Collection.Tables[0];
            }

            Collection.CountTable = Collection.Tables.Count;
            App.PopAsync();
        }

        /// <summary>
        /// True when the choice mixes revisions in either of two ways: each selected table has some
        /// other selected table of a different revision, or each has a different-revision table
        /// already in the collection. E.g. rev 1 and rev 2 into an empty collection give true; two
        /// rev 1 tables into an empty collection give false, since Any on an empty collection is
        /// false.
        /// </summary>
        private bool ValidMultiSelection(List<CalRegTable> selectedTables)
        {
            bool validSelect = true;
            bool validCollection = true;

            selectedTables.ForEach(st =>
            {
                validCollection &= Collection.Tables.Any(t => t.Table.ERevision.Identifier != st.Table.ERevision.Identifier);
                validSelect &= selectedTables.Any(s => s.Table.ERevision.Identifier != st.Table.ERevision.Identifier);
            });

            return validSelect | validCollection;
        }

        /// <summary>
        /// Copies each RegRow of the table definition into a CalRegRow, keeping its Index, its
        /// Value (zero when missing) and the ten text fields, then applies the reference mode.
        /// </summary>
        private void SetTableRows(CalRegTable table)
        {
            foreach (RegRow row in table.Table.Rows)
            {
                string identifier = Util.GetIdentifier();

                // A new identifier is drawn until it differs from every row already added to this
                // table.
                while (table.Rows.Any(r => r.Identifier == identifier))
                {
                    identifier = Util.GetIdentifier();
                }

                CalRegRow r = new CalRegRow
                {
                    Identifier = identifier,
                    Table = table,
                    TableIdentifier = table.Identifier,
                    RowIndex = row.Index,
                    ReferenceValue = row.Value.GetValueOrDefault(),
                    Text01 = row.Text01,
                    Text02 = row.Text02,
                    Text03 = row.Text03,
                    Text04 = row.Text04,
                    Text05 = row.Text05,
                    Text06 = row.Text06,
                    Text07 = row.Text07,
                    Text08 = row.Text08,
                    Text09 = row.Text09,
                    Text10 = row.Text10
                };

                SetReferenceValue(table, r);
                table.Rows.Add(r);
            }
        }

        /// <summary>
        /// Builds one row per band reference in ascending Value order, with RowIndex counting from
        /// 0 in that order; e.g. references 10, 5, 20 give row 0 = 5, row 1 = 10, row 2 = 20.
        /// </summary>
        private void SetBandRows(CalRegTable table)
        {
            int idx = 0;
            foreach (InstrumentBandReference reference in table.Band.References.OrderBy(r => r.Value))
            {
                string identifier = Util.GetIdentifier();

                while (table.Rows.Any(r => r.Identifier == identifier))
                {
                    identifier = Util.GetIdentifier();
                }

                CalRegRow r = new CalRegRow
                {
                    Identifier = identifier,
                    Table = table,
                    TableIdentifier = table.Identifier,
                    RowIndex = idx,
                    ReferenceValue = reference.Value
                };

                idx++;

                SetReferenceValue(table, r);
                table.Rows.Add(r);
            }
        }

        /// <summary>
        /// In PercentEndScale mode the stored value is a percentage of the band span and becomes an
        /// absolute value: Min 0, Max 200 and 25 give 0 + 25 * 200 / 100 = 50, with missing limits
        /// counted as zero. Other modes keep the value as is.
        /// </summary>
        private void SetReferenceValue(CalRegTable table, CalRegRow calRegRow)
        {
            if (table.Table.ReferenceModeType == EModeType.PercentEndScale)
            {
                calRegRow.ReferenceValue = table.Band.MinValue.GetValueOrDefault() + calRegRow.ReferenceValue * (table.Band.MaxValue.GetValueOrDefault() - table.Band.MinValue.GetValueOrDefault()) / 100;

                // With a precision set, the value is passed to Util.Roundby with that precision,
                // or with 1 when the precision is zero.
                if (table.Band.Precision.HasValue)
                {
                    calRegRow.ReferenceValue = Convert.ToDecimal(Util.Roundby(calRegRow.ReferenceValue, table.Band.Precision.HasValue && table.Band.Precision.Value != 0 ? table.Band.Precision.Value : 1));
                }
            }
        }

        #endregion
    }
}
