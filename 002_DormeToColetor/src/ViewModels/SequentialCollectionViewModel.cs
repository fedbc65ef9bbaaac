/*
 * Drives a one-cell-at-a-time entry screen over the SMC and SMP columns of the collection's
 * selected table. NextCommand and PreviousCommand run Proceed and Return. Each first snapshots the
 * cell into OldCollectionData, closes the pending ReadLog and marks the current row filled, then
 * moves RowIndex and ColumnIndex as the current column's Order directs. SetCollectionData loads
 * the nested CollectionData for a cell (header, reference, bands and stored value) and opens a new
 * ReadLog. It runs at construction and on each "UPDATE" message from the standard-selection view
 * models or the form view. Edits flow back into the row through CollectionData's change events.
 */
using DormeTo.Coletor.Controls;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.Views;
using DormeTo.Coletor.Views.CollectionData;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DormeTo.Coletor.ViewModels
{
    /// <summary>
    /// Holds the navigation state (RowIndex, ColumnIndex, Sequence) and the binding object for the
    /// cell being edited. It also wires the menus that open reference and standard pages for that
    /// cell.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class SequentialCollectionViewModel : BaseViewModel
    {
        #region Atributos

        /// <summary>
        /// The table being filled. Its Rows and Table.Columns drive every navigation decision and
        /// every value read or written.
        /// </summary>
        private CalRegTable _table;
        public CalRegTable Table
        {
            get => _table;
            set => SetProperty(ref _table, value);
        }

        /// <summary>
        /// Pending change log for the current cell. CreateReadLog replaces it whenever a cell is
        /// loaded, and CompleteReadLog files and clears it only when the value differs from the one
        /// first shown.
        /// </summary>
        public ReadLog ReadLog { get; set; }

        /// <summary>
        /// Bands for the current user's unit and the collection's instrument type, loaded once in
        /// the constructor; SetCollectionData filters this list for each cell.
        /// </summary>
        public List<StandardBand> InstrumentStandardBands { get; set; }

        /// <summary>
        /// Last bottom sheet shown, kept so BottomSheetSeletectItem can detach itself from it.
        /// </summary>
        private BottomSheetView _bottomSheet;
        private Collection _collection;
        public Collection Collection
        {
            get { return _collection; }
            set { SetProperty(ref _collection, value); }
        }

        private CalRegRow _currentCalRegRow;
        public CalRegRow CurrentCalRegRow
        {
            get { return _currentCalRegRow; }
            set { SetProperty(ref _currentCalRegRow, value); }
        }
        
        /// <summary>
        /// The setter keeps Sequence in step through Indexes; a column not in Indexes leaves
        /// Sequence unchanged. For example, with value columns at Index 2, 3 and 5, Indexes is
        /// {2:0, 3:1, 5:2}, and setting ColumnIndex to 5 sets Sequence to 2.
        /// </summary>
        private int _columnIndex;
        public int ColumnIndex
        {
            get { return _columnIndex; }
            set
            {
                SetProperty(ref _columnIndex, value);
                if (Indexes.ContainsKey(_columnIndex))
                {
                    Sequence = Indexes[_columnIndex];
                }
            }
        }
        
        /// <summary>
        /// Zero-based position of the current column among the value columns; with RowIndex it
        /// decides whether Previous is hidden at construction.
        /// </summary>
        private int _sequence;
        public int Sequence
        {
            get { return _sequence; }
            set { SetProperty(ref _sequence, value); }
        }

        private int _rowIndex;
        public int RowIndex
        {
            get { return _rowIndex; }
            set { SetProperty(ref _rowIndex, value); }
        }
        
        
        private bool _isPreviousButtonVisible;
        public bool IsPreviousButtonVisible
        {
            get { return _isPreviousButtonVisible; }
            set { SetProperty(ref _isPreviousButtonVisible, value); }
        }

        /// <summary>
        /// Backing field for the bindable ReferenceValue; the cell's reference is carried on
        /// CurrentCollectionData.ReferenceValue instead.
        /// </summary>
        private string _referenceValue;
        public string ReferenceValue
        {
            get { return _referenceValue; }
            set { SetProperty(ref _referenceValue, value); }
        }

        /// <summary>
        /// One instance is used for the whole life of the view model; only this instance has the
        /// handlers that write edits into the table.
        /// </summary>
        private CollectionData _currentCollectionData;
        public CollectionData CurrentCollectionData
        {
            get { return _currentCollectionData; }
            set { SetProperty(ref _currentCollectionData, value); }
        }

        /// <summary>
        /// Snapshot of the cell just left, taken by CopyDataToOld before each move.
        /// </summary>
        private CollectionData _oldCurrentCollectionData;
        public CollectionData OldCollectionData
        {
            get { return _oldCurrentCollectionData; }
            set { SetProperty(ref _oldCurrentCollectionData, value); }
        }

        public ICommand PreviousCommand { get; set; }

        public ICommand NextCommand { get; set; }

        public ICommand AddStandardCommand { get; set; }

        public ICommand ReferenceOptionsCommand { get; set; }

        public ICommand BandSelectedCommand { get; set; }

        /// <summary>
        /// Maps a column's Index to its position among value columns. That position plus one is the
        /// value slot used with GetValue and SetValue on a row.
        /// </summary>
        public Dictionary<int, int> Indexes { get; set; }

        #endregion

        #region Construtor
        /// <summary>
        /// With an item, entry starts at that item's cell; without one, RowIndex and ColumnIndex
        /// stay 0.
        /// </summary>
        public SequentialCollectionViewModel(Collection collection, ColumnItem item = null)
        {
            PreviousCommand = new Command(Return);
            NextCommand = new Command(Proceed);
            AddStandardCommand = new Command(ShowStandardMenu);
            ReferenceOptionsCommand = new Command(ShowReferenceOptionsMenu);
            BandSelectedCommand = new Command<string>(ShowBandMenu);
            IsPreviousButtonVisible = true;
            // Must exist before ColumnIndex is assigned, because the ColumnIndex setter reads it.
            Indexes = new Dictionary<int, int>();

            Collection = collection;

            // Numbers value columns 0, 1, 2… in ascending Index order, skipping other column
            // types; columns at Index 1, 4 and 6 map to 0, 1 and 2.
            var count = 0;
            foreach (var column in Collection.SelectedTable.Table.Columns.Where(c => c.Type == EColumnType.SMC || c.Type == EColumnType.SMP).OrderBy(c => c.Index))
            {
                Indexes[column.Index] = count++;
            }

            Table = Collection.SelectedTable;

            if (item != null)
            {
                ColumnIndex = item.ColumnIndex;
                RowIndex = item.RowIndex;
                // Throws KeyNotFoundException if the item's column is not an SMC or SMP column.
                Sequence = Indexes[ColumnIndex];
            }

            // Previous is hidden only when entry starts on row 0 at the first value column.
            if (RowIndex == 0 && Sequence == 0)
            {
                IsPreviousButtonVisible = false;
            }

            // The connection is disposed as soon as the bands are copied into a new list.
            using (var conn = new Database().GetConnection())
            {
                InstrumentStandardBands = new List<StandardBand>(StandardBand.GetBands(conn, App.CurrentUser.UnitId, Collection.Instrument.InstrumentTypeIdentifier));
            }
            
            // CompleteReadLog appends to this list, so it must not be null before the first move.
            if (Collection.ReadLogs == null)
            {
                Collection.ReadLogs = new List<ReadLog>();
            }

            // The handlers are attached before SetCollectionData. Loading a cell therefore sets
            // both value properties, and each raises its event, which writes that value straight
            // back into the same row slot.
            CurrentCollectionData = new CollectionData();
            CurrentCollectionData.CustomEntryTextChanged += CurrentCollectionData_SetValue;
            CurrentCollectionData.AngleTextValueChanged += CurrentCollectionData_AngleTextValueChanged;
            SetCollectionData();

            // Each of the three publishers triggers a full reload of the current cell, so changes
            // made on other pages show up here.
            MessagingCenter.Subscribe<SelectStandardBandsViewModel>(this, "UPDATE",
                (s) => {
                    SetCollectionData();
                });

            MessagingCenter.Subscribe<SelectStandardViewModel>(this, "UPDATE",
                (s) => {
                    SetCollectionData();
                });

            MessagingCenter.Subscribe<SequentialCollectFormView>(this, "UPDATE",
                (s) => {
                    SetCollectionData();
                });
        }

        /// <summary>
        /// Marks the row filled and files the last edit before the page is popped, so an edit made
        /// on the final cell is still logged.
        /// </summary>
        public void Close()
        {
            Table.Rows.FirstOrDefault(r => r.RowIndex == RowIndex).SetIsFilled(Table.Table.Columns);
            CompleteReadLog();
            App.PopAsync();
        }

        /// <summary>
        /// Confirms and then removes the table's first band link with this identifier. That link
        /// covers every row and column it was assigned to, not just this cell; the cell is then
        /// reloaded.
        /// </summary>
        private async void ShowBandMenu(string identifier)
        {
            var band = CurrentCollectionData.StandardBands.FirstOrDefault(x => x.Identifier == identifier);
            var remove = await Application.Current.MainPage.DisplayAlert(
                            AppResources.Attention,
                            string.Format(@AppResources.RemoveBand, band.NameFormated),
                            AppResources.Remove,
                            AppResources.Cancel);

            if (remove)
            {
                var calStandardBand = Table.StandardBands.FirstOrDefault(s => s.StandardBandIdentifier == identifier);
                Table.StandardBands.Remove(calStandardBand);

                SetCollectionData();
            }
        }

        /// <summary>
        /// Android shows a bottom sheet and other platforms an action sheet. Both paths pass the
        /// chosen item's display text to ExecuteAction, which matches it against the same resource
        /// strings.
        /// </summary>
        private void ShowReferenceOptionsMenu()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                var bottomSheetItems = new List<BottomSheetItem>()
                {
                    new BottomSheetItem()
                    {
                        Name = AppResources.EditReference,
                        Icon = "ic_pencil"
                    },
                    new BottomSheetItem()
                    {
                        Name = AppResources.RemoveReference,
                        Icon = "ic_delete"
                    }
                };

                ShowOptionsBottomSheet(bottomSheetItems, AppResources.ReferenceOptions);
                return;
            }

            var options = new string[]
            {
                AppResources.EditReference,
                AppResources.RemoveReference
            };

            ShowOptionsActionSheet(options, AppResources.ReferenceOptions);
        }

        /// <summary>
        /// Same two-path menu as the reference options, offering whole-standard selection or a band
        /// range for the current cell.
        /// </summary>
        public void ShowStandardMenu()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                var bottomSheetItems = new List<BottomSheetItem>()
                {
                    new BottomSheetItem()
                    {
                        Name = AppResources.SelectStandard,
                        Icon = "ic_weight"
                    },
                    new BottomSheetItem()
                    {
                        Name = AppResources.SpecifyStandardRange,
                        Icon = "ic_range"
                    }
                };

                ShowOptionsBottomSheet(bottomSheetItems, AppResources.Standard);
                return;
            }

            var options = new string[]
            {
                AppResources.SelectStandard,
                AppResources.SpecifyStandardRange
            };

            ShowOptionsActionSheet(options, AppResources.Standard);
        }

        /// <summary>
        /// The order of steps matters. The snapshot and read log must capture the cell being left,
        /// and SetIsFilled must see that row before RowIndex changes. When no cell follows, the
        /// page is popped instead of moving.
        /// </summary>
        public void Proceed()
        {
            CopyDataToOld();
            CompleteReadLog();

            Table.Rows.FirstOrDefault(r => r.RowIndex == RowIndex).SetIsFilled(Table.Table.Columns);
            
            // Non-null only when the column at ColumnIndex + 1 exists and is SMC or SMP. A gap in
            // the Index numbering therefore counts as the end of the value columns.
            var nextValueColumn = Table.Table.Columns.Any(c => c.Index == ColumnIndex + 1 &&
                (c.Type == EColumnType.SMC || c.Type == EColumnType.SMP)) ?
                    Table.Table.Columns.FirstOrDefault(c => c.Index == ColumnIndex + 1) :
                    null;

            IsPreviousButtonVisible = true;

            var currentColumn = Table.Table.Columns.FirstOrDefault(c => c.Index == ColumnIndex);
            switch (currentColumn.Order)
            {
                // Steps diagonally: one column left and one row down. For example, row 0 column 3
                // moves to row 1 column 2, and on the last row the page is popped.
                case EColumnOrder.ToBackSide:
                    if (Table.Rows.Where(r => r.RowIndex == RowIndex + 1).Any())
                    {
                        ColumnIndex--;
                        RowIndex++;
                    }
                    else
                    {
                        App.PopAsync();
                    }
                    break;

                case EColumnOrder.ToUp:
                    if (Table.Rows.Any(r => r.RowIndex == RowIndex - 1))
                    {
                        RowIndex--;
                    }
                    else if (nextValueColumn != null)
                    {
                        if (nextValueColumn.Type == EColumnType.SMC ||
                            nextValueColumn.Type == EColumnType.SMP)
                        {
                            if (nextValueColumn.Order == EColumnOrder.ToDown)
                            {
                                ColumnIndex++;
                            }
                            else
                            {
                                ColumnIndex++;
                                RowIndex = Table.Rows.Max(r => r.RowIndex);
                            }
                        }
                    }
                    else
                    {
                        App.PopAsync();
                    }
                    break;

                case EColumnOrder.None:
                case EColumnOrder.ToDown:
                    if (Table.Rows.Any(r => r.RowIndex == RowIndex + 1))
                    {
                        RowIndex++;
                    }
                    else if (nextValueColumn != null)
                    {
                        if (nextValueColumn.Type == EColumnType.SMC ||
                            nextValueColumn.Type == EColumnType.SMP)
                        {
                            if (nextValueColumn.Order == EColumnOrder.ToUp)
                            {
                                ColumnIndex++;
                            }
                            else
                            {
                                ColumnIndex++;
                                RowIndex = 0;
                            }
                        }
                    }
                    else
                    {
                        App.PopAsync();
                    }
                    break;

                // Walks across a row. After the last value column it wraps to the first SMC or SMP
                // column in the Columns list on the next row, and on the last row it pops the
                // page.
                case EColumnOrder.ToSide:
                    if (nextValueColumn != null)
                    {
                        if (nextValueColumn.Type == EColumnType.SMC ||
                            nextValueColumn.Type == EColumnType.SMP)
                        {
                            ColumnIndex++;
                        }
                    }
                    else if (Table.Rows.Where(r => r.RowIndex == RowIndex + 1).Any())
                    {
                        // First follows list order of Columns, not the lowest Index.
                        var firstColumn = Table.Table.Columns.First(c => c.Type == EColumnType.SMC || c.Type == EColumnType.SMP);
                        ColumnIndex = firstColumn.Index;
                        RowIndex++;
                    }
                    else
                    {
                        App.PopAsync();
                    }
                    break;
            }
        }

        /// <summary>
        /// Mirrors Proceed step by step but never closes the page. At the very first cell no branch
        /// moves, and the position stays where it is.
        /// </summary>
        public void Return()
        {
            CopyDataToOld();
            CompleteReadLog();

            Table.Rows.FirstOrDefault(r => r.RowIndex == RowIndex).SetIsFilled(Table.Table.Columns);

            var previousValueColumn = Table.Table.Columns.Any(c => c.Index == ColumnIndex - 1 &&
                (c.Type == EColumnType.SMC || c.Type == EColumnType.SMP)) ?
                    Table.Table.Columns.FirstOrDefault(c => c.Index == ColumnIndex - 1) : 
                    null;

            var currentColumn = Table.Table.Columns.FirstOrDefault(c => c.Index == ColumnIndex);
            switch (currentColumn.Order)
            {
                // Moves one column left while a value column precedes; the row is left unchanged.
                case EColumnOrder.ToBackSide:
                    if (previousValueColumn != null)
                    {
                        ColumnIndex--;
                    }
                    break;

                case EColumnOrder.ToUp:
                    if (Table.Rows.Any(r => r.RowIndex == RowIndex + 1))
                    {
                        RowIndex++;
                    }
                    else if (previousValueColumn != null)
                    {
                        if (previousValueColumn.Type == EColumnType.SMC ||
                            previousValueColumn.Type == EColumnType.SMP)
                        {
                            if (previousValueColumn.Order == EColumnOrder.ToDown)
                            {
                                ColumnIndex--;
                            }
                            else
                            {
                                // An upward column was left at its top row, so going back resumes
                                // there.
                                RowIndex = Table.Rows.Min(r => r.RowIndex);
                                ColumnIndex--;
                            }
                        }
                    }
                    break;

                // Walking back through a downward column means going up rows. Past the top row it
                // enters the previous column, keeping the top row if that column runs ToUp and
                // otherwise jumping to the highest RowIndex, where a downward column ended.
                case EColumnOrder.None:
                case EColumnOrder.ToDown:
                    if (Table.Rows.Any(r => r.RowIndex == RowIndex - 1))
                    {
                        RowIndex--;
                    }
                    else if (previousValueColumn != null)
                    {
                        if (previousValueColumn.Type == EColumnType.SMC ||
                            previousValueColumn.Type == EColumnType.SMP)
                        {
                            if (previousValueColumn.Order == EColumnOrder.ToUp)
                            {
                                ColumnIndex--;
                            }
                            else
                            {
                                RowIndex = Table.Rows.Max(r => r.RowIndex);
                                ColumnIndex--;
                            }
                        }
                    }
                    break;

                // Steps left across the row. Before the first value column it wraps to the last
                // SMC or SMP column in list order on the previous row.
                case EColumnOrder.ToSide:
                    if (previousValueColumn != null &&
                        (previousValueColumn.Type == EColumnType.SMC ||
                        previousValueColumn.Type == EColumnType.SMP))
                    {
                        ColumnIndex--;
                    }
                    else if (Table.Rows.Where(r => r.RowIndex == RowIndex - 1).Any())
                    {
                        var lastColumn = Table.Table.Columns.Last(c => c.Type == EColumnType.SMC || c.Type == EColumnType.SMP);
                        ColumnIndex = lastColumn.Index;
                        RowIndex--;
                    }

                    // Recomputed for the position just reached, because the visibility test below
                    // reads this variable.
                    previousValueColumn = Table.Table.Columns.Any(c => c.Index == ColumnIndex - 1 &&
                        (c.Type == EColumnType.SMC || c.Type == EColumnType.SMP)) ?
                            Table.Table.Columns[ColumnIndex - 1] :
                            null;
                    break;
            }

            // Previous is hidden only when previousValueColumn is null and RowIndex equals the
            // RowIndex of the first row in the list.
            IsPreviousButtonVisible = (previousValueColumn == null && RowIndex == Table.Rows.First().RowIndex) ? false : true;
        }

        /// <summary>
        /// Captures the table, revision and column identity plus the value as first shown.
        /// IsHexagesimal decides whether that value comes from the plain entry or the angle entry.
        /// </summary>
        private void CreateReadLog()
        {
            var column = Table.Table.Columns.FirstOrDefault(c => c.Index == ColumnIndex);
            var row = RowIndex;

            var value = !CurrentCollectionData.IsHexagesimal ? CurrentCollectionData.CustomEntryText.ToString() : CurrentCollectionData.AngleTextValue.ToString();

            ReadLog = new ReadLog()
            {
                TableIdentifier = Table.Identifier,
                TableName = Table.Name,
                Code = Table.Table.ERevision.Code,
                RevisionNumber = Table.Table.ERevision.NumberRevision,
                ColumnIdentifier = column.Identifier,
                Header = column.Header,
                RowIndex = row,
                OldValue = value
            };
        }

        /// <summary>
        /// Files the log only when the text differs from OldValue. For example, OldValue "10.5" and
        /// an entry of 10.6 record "10.5" → "10.6". An unchanged value leaves ReadLog in place
        /// until the next CreateReadLog replaces it, and clearing it after filing keeps a second
        /// call from adding a duplicate.
        /// </summary>
        private void CompleteReadLog()
        {
            var value = !CurrentCollectionData.IsHexagesimal ? CurrentCollectionData.CustomEntryText.ToString() : CurrentCollectionData.AngleTextValue.ToString();

            if (ReadLog != null && ReadLog.OldValue != value)
            {
                ReadLog.NewValue = value.ToString();
                Collection.ReadLogs.Add(ReadLog);

                ReadLog = null;
            }
        }

        /// <summary>
        /// Shows the reference, with its unit, of the row whose RowIndex matches the current one.
        /// </summary>
        public void SetReference()
        {
            CurrentCollectionData.ReferenceValue = Table.Rows.FirstOrDefault(r => r.RowIndex == RowIndex).ReferenceValueWithMeasurementUnit;
        }

        /// <summary>
        /// Reloads every field of CurrentCollectionData for the cell at RowIndex and ColumnIndex.
        /// Any exception is passed to Crashes.TrackError and swallowed, leaving whatever fields
        /// were set before it.
        /// </summary>
        private void SetCollectionData()
        {
            try
            {
                CurrentCollectionData.Header = Table.Table.Columns.FirstOrDefault(c => c.Index == ColumnIndex).Header;

                CurrentCollectionData.ColumnType = Table.Table.Columns.FirstOrDefault(c => c.Index == ColumnIndex).GetColumnType();

                SetReference();

                // A band applies to this cell when its Indexes has an entry for the row whose
                // column list contains ColumnIndex. The instrument bands are then filtered by
                // identifier, keeping the instrument list's order.
                var rowStandardBands = Table.StandardBands.Where(b => b.Indexes.ContainsKey(RowIndex)).ToList();
                var currentStandardBands = rowStandardBands.Where(b => b.Indexes[RowIndex].Contains(ColumnIndex)).ToList();
                CurrentCollectionData.StandardBands = InstrumentStandardBands.Where(standardBand => currentStandardBands.Any(csb => csb.StandardBandIdentifier == standardBand.Identifier)).ToList();
                
                if (CurrentCollectionData.StandardBands.Any())
                {
                    // Flags are cleared first because these band objects are shared across cells.
                    // With a single band, that band gets both IsFirst and IsLast.
                    CurrentCollectionData.StandardBands.ForEach(b => b.IsFirst = b.IsLast = false);
                    CurrentCollectionData.StandardBands.First().IsFirst = true;
                    CurrentCollectionData.StandardBands.Last().IsLast = true;
                }

                CurrentCollectionData.IsHexagesimal = Table.Table.IsHexagesimal;

                // The slot is Indexes[ColumnIndex] + 1. For example, ColumnIndex 5 with Indexes[5]
                // = 2 reads slot 3.
                CurrentCollectionData.CustomEntryText = Table.Rows[RowIndex].GetValue(Indexes[ColumnIndex] + 1);
                CurrentCollectionData.AngleTextValue = Table.Rows[RowIndex].GetValue(Indexes[ColumnIndex] + 1);

                // Runs last so OldValue holds the value just loaded, not the one from the previous
                // cell.
                CreateReadLog();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            
        }

        /// <summary>
        /// Writes the plain entry into the same row slot that SetCollectionData reads from.
        /// </summary>
        private void CurrentCollectionData_SetValue(object sender, EventArgs e)
        {
            CollectionData collectionData = (CollectionData)sender;

            Table.Rows[RowIndex].SetValue(Indexes[ColumnIndex] + 1, collectionData.CustomEntryText);
        }

        /// <summary>
        /// Same write as the plain entry, for the angle entry.
        /// </summary>
        private void CurrentCollectionData_AngleTextValueChanged(object sender, EventArgs e)
        {
            CollectionData collectionData = (CollectionData)sender;

            Table.Rows[RowIndex].SetValue(Indexes[ColumnIndex] + 1, collectionData.AngleTextValue);
        }

        /// <summary>
        /// A fresh instance with no handlers attached, so its setters raise events nobody handles
        /// and never write into the table. StandardBands is the same list object, not a copy.
        /// </summary>
        private void CopyDataToOld()
        {
            OldCollectionData = new CollectionData()
            {
                Header = CurrentCollectionData.Header,
                ColumnType = CurrentCollectionData.ColumnType,
                ReferenceValue = CurrentCollectionData.ReferenceValue,
                StandardBands = CurrentCollectionData.StandardBands,
                CustomEntryText = CurrentCollectionData.CustomEntryText,
                AngleTextValue = CurrentCollectionData.AngleTextValue
            };
        }

        /// <summary>
        /// Dispatches on display text. Any unmatched value, such as the Cancel text or null from a
        /// dismissed sheet, does nothing.
        /// </summary>
        private async void ExecuteAction(string action)
        {
            if (action == AppResources.RecoverStandards)
            {
                await App.PushAsync(new StandardsRecoveryPage());
            }
            else if (action == AppResources.EditReference)
            {
                await EditReference();
            }
            else if (action == AppResources.RemoveReference)
            {
                await RemoveReference();
            }
            else if (action == AppResources.SelectStandard)
            {
                await SelectStandard();
            }
            else if (action == AppResources.SpecifyStandardRange)
            {
                await SelectBandsStandard();
            }
        }

        /// <summary>
        /// The sheet is stored before it is pushed so the tap handler can unsubscribe from it.
        /// </summary>
        private async void ShowOptionsBottomSheet(List<BottomSheetItem> items, string title)
        {
            _bottomSheet = new BottomSheetView(title, items);
            _bottomSheet.SeletectItem += BottomSheetSeletectItem;
            await Application.Current.MainPage.Navigation.PushPopupAsync(_bottomSheet);
        }

        /// <summary>
        /// Unsubscribes on the first tap, so one sheet triggers at most one action; a tap with no
        /// item is ignored.
        /// </summary>
        private void BottomSheetSeletectItem(object sender, ItemTappedEventArgs e)
        {
            if (_bottomSheet != null)
            {
                _bottomSheet.SeletectItem -= BottomSheetSeletectItem;
            }

            if (e.Item == null)
                return;

            ExecuteAction((e.Item as BottomSheetItem).Name);
        }

        /// <summary>
        /// DisplayActionSheet yields the chosen option, the Cancel text or null, and ExecuteAction
        /// acts only on a known option.
        /// </summary>
        private async void ShowOptionsActionSheet(string[] options, string title)
        {
            var action = await Application.Current.MainPage.DisplayActionSheet(title, AppResources.Cancel, null, options);

            ExecuteAction(action);
        }

        /// <summary>
        /// Opens the reference editor for the current row together with the collection's selected
        /// table.
        /// </summary>
        private async Task EditReference()
        {
            await App.PushAsync(new ReferenceValuePage(Table.Rows.FirstOrDefault(r => r.RowIndex == RowIndex), Collection.SelectedTable));
        }

        /// <summary>
        /// Finds the row in Collection.SelectedTable by the current row's Identifier and asks for
        /// confirmation. A missing row returns without popping; otherwise the page is popped after
        /// the prompt, whether removal was confirmed or declined.
        /// </summary>
        private async Task RemoveReference()
        {
            var calRegRow = Collection.SelectedTable.Rows.FirstOrDefault(row => row.Identifier == Table.Rows.FirstOrDefault(r => r.RowIndex == RowIndex).Identifier);

            if (calRegRow == null) return;

            var remove = await Application.Current.MainPage.DisplayAlert(
                            AppResources.Remove,
                            string.Format(@AppResources.RemoveRow, calRegRow.ReferenceValueHeader),
                            AppResources.Remove,
                            AppResources.Cancel);

            if (remove)
            {
                Collection.SelectedTable.Rows.Remove(calRegRow);

                // The removed row object still carries its old RowIndex, which is the key to drop
                // from every band.
                var index = calRegRow.RowIndex;
                foreach (var standardBand in Collection.SelectedTable.StandardBands)
                {
                    standardBand.Indexes.Remove(index);
                }

                var i = 0;
                // Rows are renumbered 0, 1, 2… in list order, and band keys above the removed
                // index shift to match. For example, removing row 1 of 0..3 moves keys 2 and 3 to
                // 1 and 2. A band with no entry for a later row has nothing to move for it.
                foreach (var r in Collection.SelectedTable.Rows)
                {
                    if (r.RowIndex > index)
                    {
                        foreach (var standardBand in Collection.SelectedTable.StandardBands)
                        {
                            if (!standardBand.Indexes.TryGetValue(r.RowIndex, out var indexes))
                                continue;
                            standardBand.Indexes.Remove(r.RowIndex);
                            standardBand.Indexes[i] = indexes;
                        }
                    }

                    r.RowIndex = i;

                    i++;
                }
            }

            App.PopAsync();
        }

        /// <summary>
        /// Single-item column and row lists, so the band range chosen there applies to the current
        /// cell only.
        /// </summary>
        private async Task SelectBandsStandard()
        {
            var row = Table.Rows.FirstOrDefault(r => r.RowIndex == RowIndex);
            await App.PushAsync(new SelectStandardBandsPage(Collection, Table, new List<int> { ColumnIndex }, new List<int> { row.RowIndex }));
        }

        /// <summary>
        /// Same as SelectBandsStandard, but it passes the row object itself for choosing whole
        /// standards.
        /// </summary>
        private async Task SelectStandard()
        {
            var row = Table.Rows.FirstOrDefault(r => r.RowIndex == RowIndex);
            await App.PushAsync(new SelectStandardsPage(Collection, Table, new List<int> { ColumnIndex }, new List<CalRegRow> { row }));
        }
        #endregion

        #region Class

        /// <summary>
        /// Bindable state for one cell. The two value properties raise their change events after
        /// every set, whether or not SetProperty saw a change.
        /// </summary>
        public class CollectionData : Base
        {
            private string _header;
            public string Header
            {
                get => _header;
                set => SetProperty(ref _header, value);
            }

            private string _columnType;
            public string ColumnType
            {
                get => _columnType;
                set => SetProperty(ref _columnType, value);
            }

            private string _referenceValue;
            public string ReferenceValue
            {
                get => _referenceValue;
                set => SetProperty(ref _referenceValue, value);
            }

            private List<StandardBand> _standardBands;
            public List<StandardBand> StandardBands
            {
                get { return _standardBands; }
                set { SetProperty(ref _standardBands, value); }
            }


            /// <summary>
            /// Chooses which value property the read log compares: AngleTextValue when set,
            /// CustomEntryText otherwise.
            /// </summary>
            private bool _isHexagesimal;
            public bool IsHexagesimal
            {
                get { return _isHexagesimal; }
                set { SetProperty(ref _isHexagesimal, value); }
            }

            /// <summary>
            /// Raised with null args after every set of CustomEntryText; the view model handles it
            /// by storing the value in the table row.
            /// </summary>
            public event EventHandler CustomEntryTextChanged;
            private Nullable<decimal> _customEntryText;
            public Nullable<decimal> CustomEntryText
            {
                get { return _customEntryText; }
                set
                {
                    SetProperty(ref _customEntryText, value);
                    CustomEntryTextChanged?.Invoke(this, null);
                }
            }

            /// <summary>
            /// Raised with null args after every set of AngleTextValue, handled the same way as
            /// CustomEntryTextChanged.
            /// </summary>
            public event EventHandler AngleTextValueChanged;
            private Nullable<decimal> _angleTextValue;
            public Nullable<decimal> AngleTextValue
            {
                get { return _angleTextValue; }
                set
                {
                    SetProperty(ref _angleTextValue, value);
                    AngleTextValueChanged?.Invoke(this, null);
                }
            }
        }

        #endregion
    }
}
