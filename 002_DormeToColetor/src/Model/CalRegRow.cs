/*
 * Stores one table point in SQLite and computes its display state. Reading slots goes through
 * reflection, by number. SetIsFilled and SetHasStandards turn that state into flags, which raise
 * PropertyChanged when they change. ColumnItems joins the slots with Table.Table.Columns and
 * Table.StandardBands to build one cell item per visible column. GetGroupStructure then groups
 * those items by row. Table must be attached after loading, before ColumnItems is read.
 */
using System.Collections.Generic;
using System.Linq;
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Helpers;
using Newtonsoft.Json;
using SQLite;

namespace DormeTo.Coletor.Model
{
    /// <summary>
    /// A point of a collection table: its reference value, the readings of the SMC/SMP columns in
    /// Value01..Value30 (slot n = n-th SMC/SMP column by Index) and the texts copied from the
    /// template row in Text01..Text10 (slot n = n-th Text column by Index).
    /// </summary>
    [Table("cal_reg_rows")]
    [Preserve(AllMembers = true)]
    public class CalRegRow : Base
    {
        public string TableIdentifier { get; set; }
        /// <summary>
        /// Table is neither stored nor serialized. Callers attach it after loading, and ColumnItems
        /// throws while it is null.
        /// </summary>
        [Ignore, JsonIgnore]
        public CalRegTable Table { get; set; }
        public int RowIndex { get; set; }
        public decimal ReferenceValue { get; set; }
        public decimal? Value01 { get; set; }
        public decimal? Value02 { get; set; }
        public decimal? Value03 { get; set; }
        public decimal? Value04 { get; set; }
        public decimal? Value05 { get; set; }
        public decimal? Value06 { get; set; }
        public decimal? Value07 { get; set; }
        public decimal? Value08 { get; set; }
        public decimal? Value09 { get; set; }
        public decimal? Value10 { get; set; }
        public decimal? Value11 { get; set; }
        public decimal? Value12 { get; set; }
        public decimal? Value13 { get; set; }
        public decimal? Value14 { get; set; }
        public decimal? Value15 { get; set; }
        public decimal? Value16 { get; set; }
        public decimal? Value17 { get; set; }
        public decimal? Value18 { get; set; }
        public decimal? Value19 { get; set; }
        public decimal? Value20 { get; set; }
        public decimal? Value21 { get; set; }
        public decimal? Value22 { get; set; }
        public decimal? Value23 { get; set; }
        public decimal? Value24 { get; set; }
        public decimal? Value25 { get; set; }
        public decimal? Value26 { get; set; }
        public decimal? Value27 { get; set; }
        public decimal? Value28 { get; set; }
        public decimal? Value29 { get; set; }
        public decimal? Value30 { get; set; }
        public string Text01 { get; set; }
        public string Text02 { get; set; }
        public string Text03 { get; set; }
        public string Text04 { get; set; }
        public string Text05 { get; set; }
        public string Text06 { get; set; }
        public string Text07 { get; set; }
        public string Text08 { get; set; }
        public string Text09 { get; set; }
        public string Text10 { get; set; }

        /// <summary>
        /// IsFilled and HasStandards are not stored. SetProperty notifies only when the value
        /// actually changes.
        /// </summary>
        private bool _isFilled;
        [Ignore]
        public bool IsFilled
        {
            get => _isFilled;
            set => SetProperty(ref _isFilled, value);
        }

        private bool _hasStandards;
        [Ignore]
        public bool HasStandards
        {
            get => _hasStandards;
            set => SetProperty(ref _hasStandards, value);
        }

        /// <summary>
        /// The band's measurement unit wins over the table's. When both are null, or Table is null,
        /// only the number remains and Trim drops the trailing space, so 10 gives "10".
        /// </summary>
        [Ignore]
        public string ReferenceValueWithMeasurementUnit
            => $"{ReferenceValue} {(Table?.Band?.MeasurementUnit ?? Table?.Table?.MeasurementUnit)?.Abbreviation.Decode()}".Trim();

        /// <summary>
        /// RowIndex is zero-based, so row 0 shows as "1. ...".
        /// </summary>
        [Ignore]
        public string ReferenceValueHeader => $"{RowIndex + 1}. {ReferenceValueWithMeasurementUnit}";

        /// <summary>
        /// The slot number is formatted with two digits, so 3 reads Value03. A number outside 1..30
        /// finds no property, and the call then throws NullReferenceException.
        /// </summary>
        public decimal? GetValue(int valueNumber)
            => (decimal?)typeof(CalRegRow).GetProperty($"Value{valueNumber:00}").GetValue(this);

        /// <summary>
        /// Uses the same slot mapping. Since ValueNN are plain auto-properties, no PropertyChanged
        /// is raised.
        /// </summary>
        public void SetValue(int valueNumber, decimal? value)
            => typeof(CalRegRow).GetProperty($"Value{valueNumber:00}").SetValue(this, value);

        /// <summary>
        /// Filled when every SMC/SMP column of the table has its reading.
        /// </summary>
        public void SetIsFilled(List<RegColumn> columns)
        {
            // Only the count of SMC/SMP columns matters, since slots are numbered in column order.
            // For example, 3 such columns checks Value01..Value03. With no such columns the range
            // is empty and IsFilled becomes true.
            var count = columns.Count(c => c.Type == EColumnType.SMC || c.Type == EColumnType.SMP);
            IsFilled = Enumerable.Range(1, count).All(n => GetValue(n).HasValue);
        }

        public void SetHasStandards(List<CalStandardBand> bands)
        {
            // Indexes is keyed by row index. A band counts only when it holds a non-empty list for
            // this row.
            HasStandards = bands.Any(b => b.Indexes.ContainsKey(RowIndex) && b.Indexes[RowIndex].Count > 0);
        }

        /// <summary>
        /// One item per visible column of the table, in Index order, with the value of its slot
        /// and the number of standard bands chosen for this cell.
        /// </summary>
        [Ignore, JsonIgnore]
        public List<ColumnItem> ColumnItems
        {
            get
            {
                var items = new List<ColumnItem>();
                // Both counters advance for every SMC/SMP or Text column, hidden ones included.
                // This keeps slot numbers aligned with column order regardless of visibility.
                int valueNumber = 0, textNumber = 0;
                foreach (var column in Table.Table.Columns.OrderBy(c => c.Index))
                {
                    string value = null;
                    if (column.Type == EColumnType.SMC || column.Type == EColumnType.SMP)
                        value = GetValue(++valueNumber)?.ToString();
                    else if (column.Type == EColumnType.Text)
                        value = (string)typeof(CalRegRow).GetProperty($"Text{++textNumber:00}").GetValue(this);

                    // Hidden columns are skipped only after their slot has been consumed.
                    if (!column.Visible)
                        continue;

                    // Counts the bands whose list for this row contains this column's Index. Two
                    // such bands show "2" with the weight icon. Zero leaves both null, so no badge
                    // appears.
                    var standardCount = Table.StandardBands.Count(b => b.Indexes.ContainsKey(RowIndex) && b.Indexes[RowIndex].Contains(column.Index));
                    items.Add(new ColumnItem
                    {
                        Type = column.Type,
                        ReferenceId = Identifier,
                        Reference = ReferenceValueHeader,
                        ColumnIndex = column.Index,
                        RowIndex = RowIndex,
                        Title = column.Header,
                        ColummType = column.GetColumnType(),
                        Value = value,
                        StandardCountText = standardCount > 0 ? standardCount.ToString() : null,
                        StandardImage = standardCount > 0 ? "ic_weight" : null
                    });
                }
                return items;
            }
        }

        /// <summary>
        /// Groups the items by row, keeping their order, and marks the first and last item of each
        /// group.
        /// </summary>
        public static List<GroupColumns> GetGroupStructure(List<ColumnItem> items)
        {
            var groups = new List<GroupColumns>();
            // GroupBy keeps the first-appearance order of rows and the item order within each row.
            // Items are keyed by the row Identifier stored as ReferenceId.
            foreach (var rowItems in items.GroupBy(i => i.ReferenceId))
            {
                var group = new GroupColumns { ReferenceId = rowItems.Key, Reference = rowItems.First().Reference };
                group.AddRange(rowItems);
                // GroupBy never yields empty groups, so First and Last always exist. A row with a
                // single item gets both flags on that item.
                group.First().IsFirst = true;
                group.Last().IsLast = true;
                groups.Add(group);
            }
            // An empty item list gives an empty group list.
            return groups;
        }
    }
}
