/*
 * Lets the user pick measurement standards and assigns their bands to chosen rows and columns of a
 * calibration table. Load reads the current user's unit standards from the database into Standards
 * and VisibleStandards. Setting SearchText filters them by code or instrument type name and
 * refills VisibleStandards on the main thread. SelectCommand casts the selected items to Standard
 * and may ask the user whether to combine bands. For each row it then picks bands by summing a
 * combination to the row's reference value or by choosing one covering band, writes them into the
 * table's StandardBands, sends "UPDATE" and pops the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DormeTo.Coletor.ViewModels
{
    [Preserve(AllMembers = true)]
    public class SelectStandardViewModel : BaseViewModel
    {
        /// <summary>
        /// Full list from the last Load; VisibleStandards holds the filtered subset shown after a
        /// search.
        /// </summary>
        public List<Standard> Standards { get; set; }
        public ObservableCollection<Standard> VisibleStandards { get; set; }

        /// <summary>
        /// Items are cast to Standard in ExecuteSelectCommand, so any other type throws there and
        /// is only tracked.
        /// </summary>
        ObservableCollection<object> _selectedItems;
        public ObservableCollection<object> SelectedItems
        {
            get => _selectedItems;
            set => SetProperty(ref _selectedItems, value);
        }

        string _searchText;
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                SetProperty(ref _searchText, value);
                // The filter runs on every assignment, even when SetProperty sees no change.
                SearchExecute(value);
            }
        }

        public Collection Collection { get; set; }
        public CalRegTable Table { get; set; }
        public ICommand SelectCommand { get; set; }
        public List<int> Columns { get; set; }
        public List<CalRegRow> Rows { get; set; }

        /// <summary>
        /// columns and rows are the cell indexes that the chosen bands will be assigned to.
        /// </summary>
        public SelectStandardViewModel(Collection collection, CalRegTable table, List<int> columns, List<CalRegRow> rows)
        {
            Collection = collection;
            Table = table;
            Columns = columns;
            Rows = rows;
            Standards = new List<Standard>();
            VisibleStandards = new ObservableCollection<Standard>();
            SelectedItems = new ObservableCollection<object>();
            SelectCommand = new Command(ExecuteSelectCommand);
        }

        public void Load()
        {
            IsBusy = true;
            using (var connection = new Database().GetConnection())
            {
                Standards = Standard.GetStandards(connection, App.CurrentUser.UnitId);
            }
            // First/last flags are set only on a non-empty list; an empty result leaves no item
            // marked.
            if (Standards.Any())
            {
                Standards.First().IsFirst = true;
                Standards.Last().IsLast = true;
            }
            // A new collection instance replaces the old one, and its auto-property setter raises
            // nothing, so the change is announced explicitly.
            VisibleStandards = new ObservableCollection<Standard>(Standards);
            OnPropertyChanged(nameof(VisibleStandards));
            IsBusy = false;
        }

        void SearchExecute(string search)
        {
            // Before Load, or when the unit has no standards, searching does nothing.
            if (!Standards.Any()) return;
            var searchResult = new List<Standard>();
            if (!string.IsNullOrWhiteSpace(search))
            {
                // Both sides are lowered, so the search "ab" matches the code "XAB1".
                search = search.ToLower();
                searchResult = Standards.Where(
                    t => t.Code.ToLower().Contains(search) ||
                    t.InstrumentType.Name.ToLower().Contains(search)).ToList();
            }
            else
            {
                // A blank or whitespace search shows the full list; searchResult is then the
                // Standards list itself.
                searchResult = Standards;
            }

            // The collection is edited on the main thread because it can be observed by the UI.
            Device.BeginInvokeOnMainThread(() =>
            {
                VisibleStandards.Clear();
                if (searchResult.Any())
                {
                    // Flags are reset on the shared Standard objects first, since a previous
                    // filter may have marked other items as first or last.
                    searchResult.ForEach(item =>
                    {
                        item.IsLast = false;
                        item.IsFirst = false;
                        VisibleStandards.Add(item);
                    });
                    searchResult.First().IsFirst = true;
                    searchResult.Last().IsLast = true;
                }
            });
        }

        async void ExecuteSelectCommand()
        {
            try
            {
                var standards = SelectedItems.Cast<Standard>();
                // All bands of every selected standard are pooled before a band is picked for any
                // row.
                List<StandardBand> bands = standards.SelectMany(s => s.Bands).ToList();

                bool useCombination = await UseCombination(standards, bands);

                var mu = Table.Band.MeasurementUnit;
                foreach (var row in Rows)
                {
                    var standardBands = useCombination ?
                        GetBandsWithCombination(row, bands, mu) :
                        GetBandsWithoutCombination(row, bands, mu);

                    // If bands existed but none fit, the row is skipped with an alert and keeps
                    // its current assignment; with no bands at all, the empty list still reaches
                    // AddStandardBands and clears the row's columns.
                    if (standardBands == null || standardBands.Count == 0)
                    {
                        if (bands.Count > 0)
                        {
                            await Application.Current.MainPage.DisplayAlert(
                                AppResources.SelectStandards,
                                string.Format(AppResources.MsgCombinationBandsNotFound, row.ReferenceValue, Table.Name),
                                "OK");
                            continue;
                        }
                    }

                    AddStandardBands(
                        Table,
                        standardBands,
                        Columns,
                        new List<int>() { row.RowIndex });
                }
                // Runs only after every row is handled; an exception skips it and the page stays
                // open.
                MessagingCenter.Send(this, "UPDATE");
                App.PopAsync();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        async Task<bool> UseCombination(IEnumerable<Standard> standards, IEnumerable<StandardBand> bands)
        {
            // Combination is offered only when a selected standard's instrument type name contains
            // one of these words and there is more than one band; the user must still confirm.
            var condition = standards.Any(s => s.InstrumentType.Name.ToLower().ContainsAny(new string[] { "jogo", "bloco", "massa", "peso" }))
                && bands.Count() > 1;
            if (condition) condition = await Application.Current.MainPage.DisplayAlert(
                   AppResources.TitleSelectStandards,
                   AppResources.MsgCombinationBands,
                   AppResources.Yes, AppResources.No);
            return condition;
        }

        List<StandardBand> GetBandsWithCombination(CalRegRow row, List<StandardBand> standardBands, MeasurementUnit mu)
        {
            // The fixed order lets the indexes returned by the expression map back onto this same
            // list.
            standardBands = standardBands.OrderBy(sb => sb.Standard.Identifier).ThenBy(sb => sb.RowIndex).ToList();
            var conversions = new Conversions();
            var functions = new FLExpression("lst_indexes = getcomb(value, lst) \r\ntotal = sum(at(lst, lst_indexes))");
            functions.Parameters["value"] = row.ReferenceValue;
            // A range band contributes its converted MaxValue, or the negated MinValue when
            // MaxValue is null; a fixed band contributes MaxValue, with null treated as 0.
            functions.Parameters["lst"] = standardBands
                .Select(sb => sb.MaxValue != sb.MinValue ?
                    conversions.Convert(sb.MaxValue ?? (-sb.MinValue ?? 0), sb.Measurement.Abbreviation, mu.Abbreviation) :
                    conversions.Convert(sb.MaxValue ?? 0, sb.Measurement.Abbreviation, mu.Abbreviation))
                .ToList();
            Dictionary<string, object> results = functions.Evaluate();
            var indexes = results["lst_indexes"] as List<int>;
            // Bands are used only when the returned total equals the reference value exactly;
            // otherwise the empty list triggers the alert in the caller.
            var selectedBands = Convert.ToDecimal(results["total"]) == row.ReferenceValue ?
                ExpressionFunctions.at(standardBands, indexes).Cast<StandardBand>() : new List<StandardBand>();
            return selectedBands.ToList();
        }

        List<StandardBand> GetBandsWithoutCombination(CalRegRow row, List<StandardBand> standardBands, MeasurementUnit mu)
        {
            var conversions = new Conversions();
            bool isFirst = true;
            decimal? convertedValue = null;
            decimal? convertedPrecision = null;
            StandardBand selectedBand = null;
            // Keeps bands whose converted range contains the reference value; a fixed band passes
            // when its value is at least the reference, and null bounds count as 0.
            foreach (var sb in standardBands.OrderBy(sb => sb.Identifier).ThenBy(sb => sb.RowIndex)
                .Where(sb => sb.MinValue != sb.MaxValue ?
                    conversions.Convert(sb.MinValue ?? 0, sb.Measurement.Abbreviation, mu.Abbreviation) <= row.ReferenceValue &&
                    conversions.Convert(sb.MaxValue ?? 0, sb.Measurement.Abbreviation, mu.Abbreviation) >= row.ReferenceValue :
                    conversions.Convert(sb.MaxValue ?? 0, sb.Measurement.Abbreviation, mu.Abbreviation) >= row.ReferenceValue).ToList())
            {
                var standardValue = sb.MinValue != sb.MaxValue ?
                    conversions.Convert(sb.MaxValue ?? (-sb.MinValue ?? 0), sb.Measurement.Abbreviation, mu.Abbreviation) :
                    conversions.Convert(sb.MaxValue ?? 0, sb.Measurement.Abbreviation, mu.Abbreviation);
                // A later band replaces the held one only if its value is smaller, or on a tie if
                // its precision is null or its converted precision is below the held precision; a
                // held null precision is never beaten by a non-null one.
                if (!isFirst &&
                    (standardValue >= convertedValue &&
                    (standardValue != convertedValue ||
                    (sb.Precision != null &&
                    !(conversions.Convert(sb.Precision.Value, sb.Measurement.Abbreviation, mu.Abbreviation) < convertedPrecision))))) continue;
                convertedValue = standardValue;
                convertedPrecision = sb.Precision;
                selectedBand = sb;
                isFirst = false;
            }
            if (selectedBand != null)
            {
                // A fixed band must match exactly: a band of 10 passes the filter for a reference
                // of 8 but is rejected here, giving an empty list.
                if (selectedBand.MinValue == selectedBand.MaxValue && conversions.Convert(selectedBand.MaxValue ?? 0, selectedBand.Measurement.Abbreviation, mu.Abbreviation) != row.ReferenceValue)
                    return new List<StandardBand>();
            }
            return selectedBand != null ? new List<StandardBand>() { selectedBand } : new List<StandardBand>();
        }

        void AddStandardBands(CalRegTable table, List<StandardBand> standardBands, List<int> columns, List<int> rows)
        {
            try
            {
                // The target cells are cleared from every existing band first, so a band dropped
                // from the selection loses these cells.
                CleanStandardBands(table, columns, rows);
                foreach (StandardBand sb in standardBands)
                {
                    // Reuses an existing table entry when its StandardBandIdentifier contains the
                    // band's identifier; otherwise a new entry with a fresh identifier is created.
                    var csb = table.StandardBands.FirstOrDefault(obj => obj.StandardBandIdentifier.Contains(sb.Identifier));
                    if (csb == null)
                    {
                        csb = new CalStandardBand
                        {
                            Identifier = Util.GetIdentifier(),
                            TableIdentifier = Table.Identifier,
                            Band = sb
                        };
                        Table.StandardBands.Add(csb);
                    }
                    csb.StandardBandIdentifier = sb.Identifier;
                    foreach (var row in rows)
                    {
                        if (!csb.Indexes.ContainsKey(row))
                            csb.Indexes[row] = new List<int>();
                        // Each target row's list gains all target columns; duplicate bands in one
                        // call would add the columns twice.
                        csb.Indexes[row].AddRange(columns);
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        void CleanStandardBands(CalRegTable table, List<int> columnsIndexes, List<int> rowsIndexes)
        {
            foreach (var sb in table.StandardBands)
            {
                foreach (int key in sb.Indexes.Keys.Where(key => rowsIndexes.Any(r => r == key)))
                {
                    foreach (int columnIndex in columnsIndexes)
                        sb.Indexes[key].Remove(columnIndex);
                }
            }
            // ToList snapshots the matches so removal does not alter the sequence being
            // enumerated; an entry with no row keys at all also counts as empty and is removed.
            foreach (var sb in table.StandardBands.Where(sb => sb.Indexes.All(i => i.Value.Count == 0)).ToList())
            {
                int index = table.StandardBands.IndexOf(sb);
                table.StandardBands.RemoveAt(index);
            }
        }
    }
}
