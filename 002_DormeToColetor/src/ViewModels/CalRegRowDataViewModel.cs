/*
 * Edits one CalRegRow of a CalRegTable at a time. LoadFields rebuilds the controls in StackLayout
 * for the current Row, bound to its numbered value and text slots, and the Save, Previous and Next
 * commands run SaveValues before closing the page or moving to another row of Table.Rows. Focus
 * and unfocus on each input are paired into ReadLog entries holding the old and new value; these
 * are buffered in ReadLogs and moved into the collection's logs on each save. Copy, paste and
 * clear work per field or on the whole row. Each value column's standard button offers a choice (a
 * bottom sheet on Android, an action sheet elsewhere) that opens a standard selection page for
 * that cell, and SetHasStandards dims the buttons of cells that have no band.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DormeTo.Coletor.Controls;
using DormeTo.Coletor.CustomRenderers;
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.Views;
using DormeTo.Coletor.Views.CollectionData;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DormeTo.Coletor.ViewModels
{
    [Preserve(AllMembers = true)]
    public partial class CalRegRowDataViewModel : BaseViewModel
    {
		/// <summary>
		/// Index of the column whose standard button was pressed last; SelectStandard and
		/// SelectBandsStandard read it once the user has picked an option.
		/// </summary>
		int ColumnIndex;
        /// <summary>
        /// Position of Row in Table.Rows, used by Next and Previous. It starts at the row's own
        /// RowIndex, so that index must match the row's place in the list.
        /// </summary>
        int _rowIndex;

        /// <summary>
        /// Kept so the selection handler can be detached from the same sheet it was attached to.
        /// </summary>
        BottomSheetView _bottomSheet;

        /// <summary>
        /// False only on the first row; the Row setter raises a change for this property because it
        /// is derived from Row.
        /// </summary>
        public bool IsPreviousButtonVisible
        {
            get
            {
                return Row.RowIndex > 0;
            }
        }

        /// <summary>
        /// The constructor builds no controls; they appear only once LoadFields runs on the given
        /// layout.
        /// </summary>
        public CalRegRowDataViewModel(Collection collection, CalRegTable selectedTable, CalRegRow row, StackLayout stackLayout)
        {
            Table = selectedTable;
            Table.Collection = collection;
            ReadLogs = new List<ReadLog>();
            Row = row;
            _rowIndex = row.RowIndex;
            StackLayout = stackLayout;
            StandardsButtons = new ObservableCollection<ImageButton>();
            SaveCommand = new Command(ExecuteSaveCommand);
            PreviousCommand = new Command(ExecutePreviousCommand);
            NextCommand = new Command(ExecuteNextCommand);
            CopiedValues = new List<decimal?>();
        }

        /// <summary>
        /// Dims the layout to half opacity, places it startY away vertically, then slides it back
        /// to 0 while fading to full over 250 ms. Next passes +Height so the new row comes from
        /// below, and Previous passes -Height so it comes from above.
        /// </summary>
        private async Task AnimateLayout(double startY)
        {
            await Task.WhenAll(StackLayout.FadeTo(0.5));
            uint length = 250;
            StackLayout.TranslationX = 0;
            StackLayout.TranslationY = startY;
            await Task.WhenAll(StackLayout.FadeTo(1, length), StackLayout.TranslateTo(0, 0, length));
        }

        /// <summary>
        /// A row without an identifier counts as new: it gets one and is appended to Table.Rows, so
        /// saving it again does not add it twice. Its filled state is then recomputed against the
        /// table's columns.
        /// </summary>
        private void SaveValues()
        {
            if (string.IsNullOrWhiteSpace(Row.Identifier))
            {
                Row.Identifier = Util.GetIdentifier();
                Table.Rows.Add(Row);
            }

            Row.SetIsFilled(Table.Table.Columns);

            var collection = Table.Collection;
            if (collection.ReadLogs == null)
                collection.ReadLogs = new List<ReadLog>();

            // Must run before the AddRange so that a change in a field that still has focus (no
            // Unfocused yet) is included in this save.
            CheckUncompletedLog();

            Table.Collection.ReadLogs.AddRange(ReadLogs);
            // Cleared so the next save does not add the same logs again.
            ReadLogs.Clear();

            MessagingCenter.Send(this, "UPDATE");
        }

        private void CopyAllFieldsClicked(object s, EventArgs e)
        {
            ExecuteCopyAllFieldsCommand();
        }

        private void PasteAllFieldsClicked(object s, EventArgs e)
        {
            ExecutePasteAllFieldsCommand();
        }

        private void ClearAllFieldsClicked(object s, EventArgs e)
        {
            ExecuteClearAllFieldsCommand();
        }

        /// <summary>
        /// Opens a log holding the value as it was when focus arrived; AngleUnfocused closes it.
        /// </summary>
        private void AngleFocused(object sender, FocusEventArgs e)
        {
            var angle = sender as AngleText;

            if (e.IsFocused)
            {
                var column = angle.Column;

                CreateReadLog(column, angle.Value?.ToString());
            }
        }

        private void AngleUnfocused(object sender, FocusEventArgs e)
        {
            var angle = sender as AngleText;

            CompleteReadLog(angle.Value?.ToString());
        }

        private void EntryFocused(object sender, FocusEventArgs e)
        {
            var entry = sender as CustomEntry;

            if (e.IsFocused)
            {
                CreateReadLog(entry.Column, entry.Text);
            }
        }

        private void EntryUnfocused(object sender, FocusEventArgs e)
        {
            var entry = sender as CustomEntry;

            CompleteReadLog(entry.Text);
        }

        /// <summary>
        /// Replaces any open log, because only one is tracked at a time; a log not completed before
        /// another field opens one is overwritten.
        /// </summary>
        private void CreateReadLog(RegColumn column, string value)
        {
            ReadLog = new ReadLog()
            {
                TableIdentifier = Table.Identifier,
                TableName = Table.Name,
                Code = Table.Table.ERevision.Code,
                RevisionNumber = Table.Table.ERevision.NumberRevision,
                ColumnIdentifier = column.Identifier,
                Header = column.Header,
                RowIndex = Row.RowIndex,
                OldValue = value
            };
        }
        /// <summary>
        /// Only real changes are logged. If the value equals OldValue the log is neither added nor
        /// cleared, so focusing a field showing "1.5" and leaving it at "1.5" records nothing.
        /// </summary>
        private void CompleteReadLog(string value)
        {
            if (ReadLog != null && ReadLog.OldValue != value)
            {
                ReadLog.NewValue = value;
                ReadLogs.Add(ReadLog);
                ReadLog = null;
            }
        }

        /// <summary>
        /// Finds the input of the open log's column by identifier among StackLayout's horizontal
        /// lines, whose first child is the input as LoadFields builds them, and completes the log
        /// with that control's current value. Header and text labels are not StackLayouts, and the
        /// first child of the all-fields row is an ImageButton, so both are passed over.
        /// </summary>
        private void CheckUncompletedLog()
        {
            if (ReadLog != null)
            {
                var identifier = ReadLog.ColumnIdentifier;

                foreach (var child in StackLayout.Children)
                {
                    if (child is StackLayout)
                    {
                        var stack = (child as StackLayout).Children[0];
                        if (stack is CustomEntry)
                        {
                            var entry = stack as CustomEntry;
                            if (entry.Column.Identifier != identifier)
                                continue;
                            CompleteReadLog(entry.Text);
                            break;
                        }
                        if (stack is AngleText)
                        {
                            var angle = stack as AngleText;
                            if (angle.Column.Identifier == identifier)
                            {
                                CompleteReadLog(angle.Value?.ToString());
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a 1-based text slot number to the row property path used for binding. Any number
        /// other than 1 to 9, including 0, gives Text10.
        /// </summary>
        private string GetFieldText(int index)
        {
            switch (index)
            {
                case 1: return "Text01";
                case 2: return "Text02";
                case 3: return "Text03";
                case 4: return "Text04";
                case 5: return "Text05";
                case 6: return "Text06";
                case 7: return "Text07";
                case 8: return "Text08";
                case 9: return "Text09";
                default: return "Text10";
            }
        }
        /// <summary>
        /// Maps a 1-based value slot number to its row property path; 1 to 29 map directly, and
        /// anything else gives Value30.
        /// </summary>
        private string GetFieldValue(int index)
        {
            switch (index)
            {
                case 1: return "Value01";
                case 2: return "Value02";
                case 3: return "Value03";
                case 4: return "Value04";
                case 5: return "Value05";
                case 6: return "Value06";
                case 7: return "Value07";
                case 8: return "Value08";
                case 9: return "Value09";
                case 10: return "Value10";
                case 11: return "Value11";
                case 12: return "Value12";
                case 13: return "Value13";
                case 14: return "Value14";
                case 15: return "Value15";
                case 16: return "Value16";
                case 17: return "Value17";
                case 18: return "Value18";
                case 19: return "Value19";
                case 20: return "Value20";
                case 21: return "Value21";
                case 22: return "Value22";
                case 23: return "Value23";
                case 24: return "Value24";
                case 25: return "Value25";
                case 26: return "Value26";
                case 27: return "Value27";
                case 28: return "Value28";
                case 29: return "Value29";
                default: return "Value30";
            }
        }

        /// <summary>
        /// Hexagesimal tables copy the angle's decimal value and other tables copy the entry's
        /// text. The two clipboards are separate, so a value copied in one mode is not pasted in
        /// the other.
        /// </summary>
        private void CopyFieldValue(RegColumn column, CustomEntry entry, AngleText angle, object s, EventArgs e)
        {
            if (!Table.Table.IsHexagesimal)
            {
                CopiedValue = entry.Text; 
            }
            else
            {
                CopiedDecimalValue = angle.Value;

            }
        }

        /// <summary>
        /// Wraps the paste in a read log so it is recorded like a typed change; pasting the value
        /// the field already holds logs nothing.
        /// </summary>
        private void PasteFieldValue(RegColumn column, CustomEntry entry, AngleText angle, object s, EventArgs e)
        {
            if (!Table.Table.IsHexagesimal)
            {
                CreateReadLog(column, entry.Text);
                entry.Text = CopiedValue;
                CompleteReadLog(entry.Text);
            }
            else
            {
                CreateReadLog(column, angle.Value?.ToString());
                angle.Value = CopiedDecimalValue;
                CompleteReadLog(angle.Value?.ToString());
            }
        }

        /// <summary>
        /// Attached to the previous entry's Completed event, so finishing one entry moves focus to
        /// the next in column order.
        /// </summary>
        private void FocusNextEntry(Entry next, object s, EventArgs e)
        {
            next.Focus();
        }

        private void StandardButtonClicked(RegColumn column, object s, EventArgs e)
        {
            SelectStandard(column.Index);
        }

        /// <summary>
        /// Remembers the column, then asks how to choose a standard. Both ways end in ExecuteAction
        /// with the text of the chosen option.
        /// </summary>
        private void SelectStandard(int index)
        {
			ColumnIndex = index;

            if(Device.RuntimePlatform == "Android")
            {
                var list = new List<BottomSheetItem>()
                {
                    new BottomSheetItem(){ Name=AppResources.SelectStandard, Icon="ic_weight"},
                    new BottomSheetItem(){ Name=AppResources.SpecifyStandardRange, Icon="ic_range"}
                };
                ShowOptionsBottomSheet(list, AppResources.Standard);
            }
            else
            {
                var options = new string[] { AppResources.SelectStandard, AppResources.SpecifyStandardRange };
                ShowOptionsActionSheet(options, AppResources.Standard);
            }

        }

        /// <summary>
        /// Compares the result with the localized option texts; any other result, such as the
        /// Cancel text, does nothing.
        /// </summary>
        private async void ExecuteAction(string action)
        {
            if (action == AppResources.SelectStandard)
            {
                await SelectStandard();
            }
            else if (action == AppResources.SpecifyStandardRange)
            {
                await SelectBandsStandard();
            }
        }

        private async void ShowOptionsActionSheet(string[] options, string title)
        {
            var result = await Application.Current.MainPage.DisplayActionSheet(title, AppResources.Cancel, null, options);

            ExecuteAction(result);
        }

        /// <summary>
        /// A new sheet is created on each call; its handler is attached here and detached on the
        /// first selection.
        /// </summary>
        private async void ShowOptionsBottomSheet(List<BottomSheetItem> items, string title)
        {
            _bottomSheet = new BottomSheetView(title, items);
            _bottomSheet.SeletectItem += BottomSheetSeletectItem;
            await Application.Current.MainPage.Navigation.PushPopupAsync(_bottomSheet);
        }

        /// <summary>
        /// Detaches first so the handler runs once per sheet; a null item then ends without any
        /// action.
        /// </summary>
        private void BottomSheetSeletectItem(object sender, ItemTappedEventArgs e)
        {
            if (_bottomSheet != null)
                _bottomSheet.SeletectItem -= BottomSheetSeletectItem;

            if (e.Item == null)
                return;

            var item = e.Item as BottomSheetItem;

            ExecuteAction(item.Name);
        }

        /// <summary>
        /// Opens the band page for the remembered column and the current row only.
        /// </summary>
        private async Task SelectBandsStandard()
        {
            await App.PushAsync(new SelectStandardBandsPage(Table.Collection, Table, new List<int> { ColumnIndex }, new List<int> { Row.RowIndex }));
        }

        /// <summary>
        /// Same scope as the band page, but passes the row object instead of its index.
        /// </summary>
        private async Task SelectStandard()
        {
            await App.PushAsync(new SelectStandardsPage(Table.Collection, Table, new List<int> { ColumnIndex }, new List<CalRegRow>() { Row }));
        }

        /// <summary>
        /// Saves the current row, then shows the next one; past the last row it closes the page.
        /// For example, with 3 rows on index 2, _rowIndex becomes 3, the row is saved and the page
        /// is popped.
        /// </summary>
        private void ExecuteNextCommand()
        {
            _rowIndex++;

            SaveValues();

            if (_rowIndex < Table.Rows.Count)
            {
                Row = Table.Rows[_rowIndex];
                // Not awaited, so the fields are rebuilt while the slide runs.
                AnimateLayout(StackLayout.Height);
                LoadFields();
            }
            else
            {
                App.PopAsync();
            }
        }

        /// <summary>
        /// Does nothing on the first row; otherwise it saves before stepping back so the edits are
        /// kept.
        /// </summary>
        private void ExecutePreviousCommand()
        {
            if (_rowIndex == 0)
                return;

            SaveValues();

            _rowIndex--;
            Row = Table.Rows[_rowIndex];

            AnimateLayout(-StackLayout.Height);
            LoadFields();
        }

        /// <summary>
        /// Reads the band's entry for the current row directly; SetHasStandards checks HasRowIndex
        /// first, so the lookup happens only for rows the band has.
        /// </summary>
        bool IsBandForColumn(RegColumn column, CalStandardBand b)
        {
            return b.Indexes[Row.RowIndex].Contains(column.Index);
        }

        bool HasRowIndex(CalStandardBand b)
        {
            return b.Indexes.ContainsKey(Row.RowIndex);
        }

        /// <summary>
        /// True only when the band has an entry for this row that lists at least one column index.
        /// </summary>
        bool HasRowIndexValues(CalStandardBand b)
        {
            return b.Indexes.ContainsKey(Row.RowIndex) && b.Indexes[Row.RowIndex].Count > 0;
        }

        /// <summary>
        /// Saves the row, including any open read log, then closes the page.
        /// </summary>
        public void ExecuteSaveCommand()
        {
            SaveValues();
            App.PopAsync();
        }

        /// <summary>
        /// Sets all 30 value slots to null directly, so no read logs are made for the change; text
        /// slots are left alone. The row is then saved and the fields rebuilt.
        /// </summary>
        public void ExecuteClearAllFieldsCommand()
        {
            if (Row.RowIndex == _row.RowIndex)
            {
                _row.Value01 = null;
                _row.Value02 = null;
                _row.Value03 = null;
                _row.Value04 = null;
                _row.Value05 = null;
                _row.Value06 = null;
                _row.Value07 = null;
                _row.Value08 = null;
                _row.Value09 = null;
                _row.Value10 = null;
                _row.Value11 = null;
                _row.Value12 = null;
                _row.Value13 = null;
                _row.Value14 = null;
                _row.Value15 = null;
                _row.Value16 = null;
                _row.Value17 = null;
                _row.Value18 = null;
                _row.Value19 = null;
                _row.Value20 = null;
                _row.Value21 = null;
                _row.Value22 = null;
                _row.Value23 = null;
                _row.Value24 = null;
                _row.Value25 = null;
                _row.Value26 = null;
                _row.Value27 = null;
                _row.Value28 = null;
                _row.Value29 = null;
                _row.Value30 = null;

                SaveValues();
                LoadFields();
            }
        }

        /// <summary>
        /// Snapshots all 30 stored value slots into CopiedValues in order, Value01 at index 0, in
        /// either table mode. The snapshot outlives a move to another row, so it can be pasted
        /// there.
        /// </summary>
        public void ExecuteCopyAllFieldsCommand()
        {
            if (_row.RowIndex == Row.RowIndex)
            {
                CopiedValues.Clear();

                CopiedValues.Insert(0, _row.Value01);
                CopiedValues.Insert(1, _row.Value02);
                CopiedValues.Insert(2, _row.Value03);
                CopiedValues.Insert(3, _row.Value04);
                CopiedValues.Insert(4, _row.Value05);
                CopiedValues.Insert(5, _row.Value06);
                CopiedValues.Insert(6, _row.Value07);
                CopiedValues.Insert(7, _row.Value08);
                CopiedValues.Insert(8, _row.Value09);
                CopiedValues.Insert(9, _row.Value10);
                CopiedValues.Insert(10, _row.Value11);
                CopiedValues.Insert(11, _row.Value12);
                CopiedValues.Insert(12, _row.Value13);
                CopiedValues.Insert(13, _row.Value14);
                CopiedValues.Insert(14, _row.Value15);
                CopiedValues.Insert(15, _row.Value16);
                CopiedValues.Insert(16, _row.Value17);
                CopiedValues.Insert(17, _row.Value18);
                CopiedValues.Insert(18, _row.Value19);
                CopiedValues.Insert(19, _row.Value20);
                CopiedValues.Insert(20, _row.Value21);
                CopiedValues.Insert(21, _row.Value22);
                CopiedValues.Insert(22, _row.Value23);
                CopiedValues.Insert(23, _row.Value24);
                CopiedValues.Insert(24, _row.Value25);
                CopiedValues.Insert(25, _row.Value26);
                CopiedValues.Insert(26, _row.Value27);
                CopiedValues.Insert(27, _row.Value28);
                CopiedValues.Insert(28, _row.Value29);
                CopiedValues.Insert(29, _row.Value30);
                LoadFields();
            }
        }

        /// <summary>
        /// Pastes only when a snapshot exists, and only ExecuteCopyAllFieldsCommand fills it with
        /// 30 entries. The writes go straight to the row, skip the read logs and are saved only on
        /// the next save or row change.
        /// </summary>
        public void ExecutePasteAllFieldsCommand()
        {
            if (_row.RowIndex == Row.RowIndex)
            {
                if (CopiedValues.Count > 0)
                {
                    _row.Value01 = CopiedValues[0];
                    _row.Value02 = CopiedValues[1];
                    _row.Value03 = CopiedValues[2];
                    _row.Value04 = CopiedValues[3];
                    _row.Value05 = CopiedValues[4];
                    _row.Value06 = CopiedValues[5];
                    _row.Value07 = CopiedValues[6];
                    _row.Value08 = CopiedValues[7];
                    _row.Value09 = CopiedValues[8];
                    _row.Value10 = CopiedValues[9];
                    _row.Value11 = CopiedValues[10];
                    _row.Value12 = CopiedValues[11];
                    _row.Value13 = CopiedValues[12];
                    _row.Value14 = CopiedValues[13];
                    _row.Value15 = CopiedValues[14];
                    _row.Value16 = CopiedValues[15];
                    _row.Value17 = CopiedValues[16];
                    _row.Value18 = CopiedValues[17];
                    _row.Value19 = CopiedValues[18];
                    _row.Value20 = CopiedValues[19];
                    _row.Value21 = CopiedValues[20];
                    _row.Value22 = CopiedValues[21];
                    _row.Value23 = CopiedValues[22];
                    _row.Value24 = CopiedValues[23];
                    _row.Value25 = CopiedValues[24];
                    _row.Value26 = CopiedValues[25];
                    _row.Value27 = CopiedValues[26];
                    _row.Value28 = CopiedValues[27];
                    _row.Value29 = CopiedValues[28];
                    _row.Value30 = CopiedValues[29];
                }
            }
            // Rebuilds the fields even when there was nothing to paste.
            LoadFields();
        }

        /// <summary>
        /// Builds the current row's fields into StackLayout: the copy, paste and clear buttons of
        /// the whole row, then per visible column its header and a line whose first child is its
        /// input (an angle for hexagesimal tables, else a numeric entry) bound to the column's value
        /// slot, followed by its copy, paste and standard buttons. Text columns show their text.
        /// Completing an entry focuses the next one.
        /// </summary>
        public void LoadFields()
        {
            // Both are cleared so the standard buttons stay aligned by position with the visible
            // value columns that SetHasStandards walks.
            StackLayout.Children.Clear();
            StandardsButtons.Clear();

            var allFields = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End };
            allFields.Children.Add(CreateButton("content_copy", CopyAllFieldsClicked));
            allFields.Children.Add(CreateButton("content_paste", PasteAllFieldsClicked));
            allFields.Children.Add(CreateButton("eraser", ClearAllFieldsClicked));
            StackLayout.Children.Add(allFields);
            StackLayout.Children.Add(new Label { Text = Row.ReferenceValueHeader, Style = (Style)Application.Current.Resources["LabelTitle"], Margin = new Thickness(16, 0) });

            // Value and text slots are numbered by position among their columns, counting
            // hidden columns too, as the row stores them.
            int valueNumber = 0, textNumber = 0;
            CustomEntry previous = null;
            // Columns are taken in Index order so that the slot numbering and the button order
            // match SetHasStandards.
            foreach (var column in Table.Table.Columns.OrderBy(c => c.Index))
            {
                var isValue = column.Type == EColumnType.SMC || column.Type == EColumnType.SMP;
                if (isValue)
                    valueNumber++;
                else if (column.Type == EColumnType.Text)
                    textNumber++;

                // Hidden columns and columns of other types still use up their slot numbers above
                // but get no control.
                if (!column.Visible || (!isValue && column.Type != EColumnType.Text))
                    continue;

                StackLayout.Children.Add(new Label { Text = column.Header, Style = (Style)Application.Current.Resources["LabelSubtitle"], Margin = new Thickness(16, 8, 16, 0) });

                if (!isValue)
                {
                    var text = new Label { Margin = new Thickness(16, 0), BindingContext = Row };
                    text.SetBinding(Label.TextProperty, GetFieldText(textNumber));
                    StackLayout.Children.Add(text);
                    continue;
                }

                var line = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(16, 0) };
                CustomEntry entry = null;
                AngleText angle = null;
                if (Table.Table.IsHexagesimal)
                {
                    angle = new AngleText { Column = column, HorizontalOptions = LayoutOptions.FillAndExpand, BindingContext = Row };
                    angle.SetBinding(AngleText.ValueProperty, GetFieldValue(valueNumber));
                    angle.Focused += AngleFocused;
                    angle.Unfocused += AngleUnfocused;
                    line.Children.Add(angle);
                }
                else
                {
                    entry = new CustomEntry { Column = column, Keyboard = Keyboard.Numeric, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = column.GetBackgroundColor(), TextColor = Color.Black, BindingContext = Row };
                    // The converter turns the entry text into the nullable decimal slot and back.
                    entry.SetBinding(Entry.TextProperty, GetFieldValue(valueNumber), BindingMode.TwoWay, new NullableDecimalConverter());
                    entry.Focused += EntryFocused;
                    entry.Unfocused += EntryUnfocused;
                    // Chains each numeric entry to the next one; angles are not chained.
                    if (previous != null)
                    {
                        var next = entry;
                        previous.Completed += (s, e) => FocusNextEntry(next, s, e);
                    }
                    previous = entry;
                    line.Children.Add(entry);
                }

                // Each lambda captures this column's controls. Only one of entry and angle is
                // non-null, matching the table mode that CopyFieldValue and PasteFieldValue check.
                line.Children.Add(CreateButton("content_copy", (s, e) => CopyFieldValue(column, entry, angle, s, e)));
                line.Children.Add(CreateButton("content_paste", (s, e) => PasteFieldValue(column, entry, angle, s, e)));
                var standardButton = CreateButton("ic_weight", (s, e) => StandardButtonClicked(column, s, e));
                // Added in the same order as the visible value columns, which is what
                // SetHasStandards relies on.
                StandardsButtons.Add(standardButton);
                line.Children.Add(standardButton);
                StackLayout.Children.Add(line);
            }
            SetHasStandards();
        }

        /// <summary>
        /// Marks the row and shows each column's standard button highlighted when standard bands
        /// are chosen for that cell.
        /// </summary>
        public void SetHasStandards()
        {
            Row.SetHasStandards(Table.StandardBands.ToList());
            // The same filter and order as LoadFields, so the i-th button belongs to the i-th
            // column; the loop stops at the shorter of the two lists.
            var columns = Table.Table.Columns.Where(c => c.Visible && (c.Type == EColumnType.SMC || c.Type == EColumnType.SMP)).OrderBy(c => c.Index).ToList();
            for (int i = 0; i < StandardsButtons.Count && i < columns.Count; i++)
            {
                var column = columns[i];
                // A cell is marked when some band has an entry for this row containing the
                // column's Index. For example, a band with Indexes[2] = {5} shows column 5's
                // button at opacity 1 on row 2, and the others at 0.4.
                StandardsButtons[i].Opacity = Table.StandardBands.Any(b => HasRowIndex(b) && IsBandForColumn(column, b)) ? 1 : 0.4;
            }
        }

        /// <summary>
        /// Transparent 32 by 32 icon button with the given click handler attached.
        /// </summary>
        private static ImageButton CreateButton(string icon, EventHandler clicked)
        {
            var button = new ImageButton { Source = icon, BackgroundColor = Color.Transparent, WidthRequest = 32, HeightRequest = 32 };
            button.Clicked += clicked;
            return button;
        }

        /// <summary>
        /// Container whose children LoadFields clears and rebuilds for each row.
        /// </summary>
        public StackLayout StackLayout { get; set; }
        /// <summary>
        /// Clipboard for the per-field copy in non-hexagesimal tables.
        /// </summary>
        public string CopiedValue { get; set; }
        /// <summary>
        /// Clipboard for the per-field copy in hexagesimal tables.
        /// </summary>
        public decimal? CopiedDecimalValue { get; set; }

        /// <summary>
        /// The log opened by the last focus or paste, or null once it has been completed.
        /// </summary>
        public ReadLog ReadLog { get; set; }
        /// <summary>
        /// Completed logs waiting for SaveValues to move them into the collection.
        /// </summary>
        public List<ReadLog> ReadLogs { get; set; }
        /// <summary>
        /// Whole-row snapshot of the 30 value slots, empty until the first copy.
        /// </summary>
        public List<decimal?> CopiedValues { get; set; }

        public ICommand SaveCommand { get; set; }
        public ICommand PreviousCommand { get; set; }
        public ICommand NextCommand { get; set; }

        public ObservableCollection<ImageButton> StandardsButtons { get; set; }

        CalRegTable _table;
        public CalRegTable Table
        {
            get => _table;
            set => SetProperty(ref _table, value);
        }

        CalRegRow _row;
        public CalRegRow Row
        {
			get => _row;
            // Setting Row does not rebuild the controls; callers run LoadFields afterwards.
            set
            {
                SetProperty(ref _row, value);
                OnPropertyChanged(nameof(IsPreviousButtonVisible));
            }
        }
    }
}
