/*
 * Backs a page where the user picks standard bands for a block of table cells given as row and
 * column indexes. The constructor loads the bands for the current user's unit and the collection's
 * instrument type from SQLite, sorts them and preselects each band already assigned to every one
 * of those cells. Setting SearchText filters the shown list on the main thread. The command then
 * rewrites the table's band assignments for those cells from the selection, sends an "UPDATE"
 * message and pops the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DormeTo.Coletor.ViewModels
{
    [Preserve(AllMembers = true)]
    public class SelectStandardBandsViewModel : BaseViewModel
    {
        public List<StandardBand> StandardBands { get; set; }
        /// <summary>
        /// The list the page shows; it holds the same item instances as StandardBands, so IsFirst
        /// and IsLast flags set here also change those items.
        /// </summary>
        public ObservableCollection<StandardBand> VisibleStandardBands { get; set; }
        
        ObservableCollection<object> _selectedItems;
        public ObservableCollection<object> SelectedItems
        {
            get { return _selectedItems; }
            set { SetProperty(ref _selectedItems, value); }
        }
        
        string _searchText;
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                SetProperty(ref _searchText, value);
                
                // Filtering runs on every change, so clearing the text restores the full list.
                SearchExecute(value);
            }
            
        }

        public Collection Collection { get; set; }
        public CalRegTable Table { get; set; }

        public Command SelectBandsCommand { get; set; }

        public List<int> Columns { get; set; }
        public List<int> Rows { get; set; }

        public SelectStandardBandsViewModel(Collection collection, CalRegTable table, List<int> columns, List<int> rows)
        {
            Collection = collection;
            Table = table;
            Columns = columns;
            Rows = rows;
            
            StandardBands = new List<StandardBand>();
            VisibleStandardBands = new ObservableCollection<StandardBand>();
            SelectedItems = new ObservableCollection<object>();
            
            SelectBandsCommand = new Command(ExecuteSelectBandsCommand);
            
            // Runs last because it reads Collection, Table, Rows and Columns and fills
            // SelectedItems.
            LoadBands();
        }
        
        void LoadBands()
        {
            IsBusy = true;
            StandardBands.Clear();

            using (SQLiteConnection conn = new Database().GetConnection())
            {
                // Bands with a null Standard get null sort keys, which the default comparer puts
                // first.
                StandardBands = StandardBand.GetBands(conn, App.CurrentUser.UnitId, Collection.Instrument.InstrumentTypeIdentifier).OrderBy(s => s.Standard?.Code).ThenBy(s => s.Standard?.InstrumentType.Name).ToList();
            }

            SetSelecteds();
            
            if (StandardBands.Any())
            {
                StandardBands.First().IsFirst = true;
                StandardBands.Last().IsLast = true;
            }
            
            // A new collection instance is assigned, and the auto-property raises nothing, so the
            // change is announced explicitly below.
            VisibleStandardBands = new ObservableCollection<StandardBand>(StandardBands);
            
            OnPropertyChanged(nameof(VisibleStandardBands));

            IsBusy = false;
        }
        
        /// <summary>
        /// A band is preselected only if its table entry has every row in Rows and each of those
        /// rows holds every column in Columns. Example: Rows {0,1}, Columns {2,3} and Indexes
        /// {0:[2,3], 1:[3]} fail on row 1. With empty Rows, any band already on the table is
        /// selected.
        /// </summary>
        void SetSelecteds()
        {
            foreach (var band in StandardBands)
            {
                var calBand = Table.StandardBands.FirstOrDefault(b => b.StandardBandIdentifier == band.Identifier);

                if (calBand != null)
                {
                    var all = true;
                    
                    foreach (var row in Rows)
                    {
                        if (!calBand.Indexes.ContainsKey(row) || !Columns.All(c => calBand.Indexes[row].Contains(c)))
                        {
                            all = false;
                            break;
                        }
                    }

                    if (all) SelectedItems.Add(band);
                }
            }
        }
        
        void SearchExecute(string search)
        {
            // Returns without touching the shown list while no bands are loaded.
            if (!StandardBands.Any()) return;
            
			var searchResult = new List<StandardBand>();
			
            if (!string.IsNullOrWhiteSpace(search))
            {
                search = search.ToLower();
                searchResult = StandardBands.Where(t => t.Standard.Code.ToLower().Contains(search) || t.Standard.InstrumentType.Name.ToLower().Contains(search)).ToList();
            }
            else
            {
                // Shares the StandardBands instance rather than copying it.
                searchResult = StandardBands;
            }

		    Device.BeginInvokeOnMainThread(() =>
		    {
                VisibleStandardBands.Clear();

                if (searchResult.Any())
                {
                    // Flags are reset on each shown item because an earlier filter may have marked
                    // it as an end; items left out of the result keep their old flags.
                    searchResult.ForEach(item =>
                    {
                        item.IsLast = false;
                        item.IsFirst = false;
                        VisibleStandardBands.Add(item);

                    });

                    searchResult.First().IsFirst = true;
                    searchResult.Last().IsLast = true;
                }
            });
        }
        
        void ExecuteSelectBandsCommand()
        {
            // Each selected item is cast, so SelectedItems must hold only StandardBand objects.
            var bands = SelectedItems.Select(b => (StandardBand) b).ToList();
            
            AddStandardBands(bands);

            Table.OnPropertyChanged(nameof(CalRegTable.StandardBands));

            MessagingCenter.Send(this, "UPDATE");
            
            App.PopAsync();
        }
        
        void AddStandardBands(List<StandardBand> standardBands)
        {
            // Clearing these cells first means deselected bands lose them, and bands left with no
            // cells are removed before the selection is re-added.
            CleanStandardBands(Table, Columns, Rows);
            
            foreach (var sb in standardBands)
            {
                var calBand = Table.StandardBands.FirstOrDefault(obj => obj.StandardBandIdentifier == sb.Identifier);
                
                if (calBand == null)
                {
                    // A band not yet on the table gets a new entry with a fresh identifier.
                    calBand = new CalStandardBand
                    {
                        Identifier = Util.GetIdentifier(),
                        TableIdentifier = Table.Identifier,
                        Band = sb
                    };
                
                    Table.StandardBands.Add(calBand);
                }

                calBand.StandardBandIdentifier = sb.Identifier;

                foreach (var row in Rows)
                {
                    if (!calBand.Indexes.ContainsKey(row))
                    {
                        calBand.Indexes[row] = new List<int>();
                    }
                    // The cleanup step has already removed these columns from these rows, so a
                    // band that was assigned before is not given a second copy of them.
                    calBand.Indexes[row].AddRange(Columns);
                }
            }
        }

        void CleanStandardBands(CalRegTable table, List<int> lstColumnsIndexes, List<int> lstRowsIndexes)
        {
            foreach (var sb in table.StandardBands)
            {
                var lstIndexs = sb.Indexes.Keys.Where(key => lstRowsIndexes.Any(r => r == key));
                
                foreach (var item in lstIndexs)
                {
                    foreach (var col in lstColumnsIndexes)
                    {
                        sb.Indexes[item].Remove(col);
                    }
                }
            }

            // A band with no row keys at all also matches, since All is true on an empty
            // dictionary. Matches are collected into a list first because removing from the
            // collection while enumerating it would fail.
            var tmpList = table.StandardBands.Where(sb => sb.Indexes.All(i => i.Value.Count == 0)).ToList();
            foreach (var standardBand in tmpList)
            {
                var index = table.StandardBands.IndexOf(standardBand);
                
                table.StandardBands.RemoveAt(index);
            }
        }
        
        /// <summary>
        /// Matches on other fields than SearchExecute: formatted code, measurement abbreviation or
        /// name, and formatted name. It orders by code and then RowIndex, leaves IsFirst and IsLast
        /// unchanged and runs on the caller's thread.
        /// </summary>
        public void Search(string query)
        {
            VisibleStandardBands.Clear();

            if (!string.IsNullOrWhiteSpace(query))
            {
                query = query.ToLower();

                foreach (var item in StandardBands.Where(s => s.Standard.CodeFormated.ToLower().Contains(query) ||
                                                              s.Measurement != null && s.Measurement.Abbreviation.ToLower().Contains(query) ||
                                                              s.Measurement != null && s.Measurement.Name.ToLower().Contains(query) ||
                                                              s.NameFormated.ToLower().Contains(query))
                                                            .OrderBy(sb => sb.Standard.Code).ThenBy(sb => sb.RowIndex).ToList())
                {
                    VisibleStandardBands.Add(item);
                }
            }
            else
            {
                foreach (var item in StandardBands.OrderBy(sb => sb.Standard.Code).ThenBy(sb => sb.RowIndex))
                {
                    VisibleStandardBands.Add(item);
                }
            }
        }
    }
}
