/*
 * Maps a SQLite row that links a table identifier to a standard band, and stores a set of integer
 * pairs as text. SetRowsColumns turns the in-memory Indexes dictionary into the ColumnsRows
 * string, and SetIndexes parses that string back into Indexes. GetCalStandardBands loads the rows
 * for a set of table identifiers. It then links each row to its band, and each band to its
 * standard and measurement unit.
 */
using System;
using SQLite;
using System.Text;
using Newtonsoft.Json;
using System.Linq;
using System.Collections.Generic;
using DormeTo.Coletor.Helpers;

namespace DormeTo.Coletor.Model
{
    [Table(@"cal_standard_bands")]
    [Preserve(AllMembers = true)]
    public class CalStandardBand : Base
    {
        public string TableIdentifier { get; set; } //Identificador da base

        public string StandardBandIdentifier { get; set; }

        [Ignore]
        public StandardBand Band { get; set; }

        public string ColumnsRows { get; set; }

        /// <summary>
        /// Maps the second number of each pair to the list of first numbers. It is kept out of both
        /// the table and JSON, so ColumnsRows is its only persisted form.
        /// </summary>
        [Ignore, JsonIgnore]
        public Dictionary<int, List<int>> Indexes { get; set; }

        private bool _isFirst;
        [Ignore]
        public bool IsFirst
        {
            get => _isFirst;
            set => SetProperty(ref _isFirst, value);
        }

        private bool _isLast;
        [Ignore]
        public bool IsLast
        {
            get => _isLast;
            set => SetProperty(ref _isLast, value);
        }

        public CalStandardBand() => Indexes = new Dictionary<int, List<int>>();

        /// <summary>
        /// Example: Indexes {3: [0, 1], 5: [2]} yields "0,3;1,3;2,5", with pairs ordered as the
        /// dictionary enumerates them. An empty Indexes gives an empty string.
        /// </summary>
        public void SetRowsColumns()
        {
            StringBuilder sb = new StringBuilder();

            foreach (var item in Indexes)
            {
                foreach (var item2 in item.Value)
                    sb.Append(item2.ToString() + @"," + item.Key.ToString() + @";");
            }

            // Drops the ';' appended after the last pair.
            if (sb.Length > 0)
                sb.Remove(sb.Length - 1, 1);

            ColumnsRows = sb.ToString();
        }

        public void SetIndexes()
            => SetIndexes(ColumnsRows);

        public void SetIndexes(string s)
        {
            // Null or empty input returns early, so the current Indexes is left untouched rather
            // than cleared.
            if (string.IsNullOrEmpty(s))
                return;

            Indexes.Clear();

            var entries = s.Split(';');

            if (entries.Length == 0)
                return;

            foreach (var item in entries)
            {
                var parts = item.Split(',');

                // Pairs that share a second number are grouped into one list in input order, so
                // "0,3;1,3" gives {3: [0, 1]}.
                if (!Indexes.ContainsKey(parts[1].ToInt32()))
                    Indexes.Add(parts[1].ToInt32(), new List<int>());

                Indexes[parts[1].ToInt32()].Add(parts[0].ToInt32());
            }
        }

        /// <summary>
        /// Reads every row of each table and filters in memory. It keeps non-removed rows whose
        /// TableIdentifier is in ids, and only the bands, standards and units those rows reference.
        /// </summary>
        public static List<CalStandardBand> GetCalStandardBands(SQLiteConnection conn, List<string> ids)
        {
            List<CalStandardBand> calStandardBands = conn.Table<CalStandardBand>()
                .ToList().Where(csb => ids.Any(id => id == csb.TableIdentifier) && csb.Removed == false).ToList();

            List<StandardBand> bands = conn.Table<StandardBand>().ToList().
                Where(sb => calStandardBands.Any(csb => csb.StandardBandIdentifier == sb.Identifier)).ToList();

            List<Standard> standards = conn.Table<Standard>().ToList().Where(s => bands.Any(sb => sb.StandardIdentifier == s.Identifier)).ToList();

            List<MeasurementUnit> measurements = conn.Table<MeasurementUnit>().ToList().Where(mu => bands.Any(sb => sb.MeasurementIdentifier == mu.Identifier)).ToList();

            foreach (var item in calStandardBands)
            {
                item.Band = bands.FirstOrDefault(sb => sb.Identifier == item.StandardBandIdentifier);
                item.Band.Standard = standards.FirstOrDefault(s => s.Identifier == item.Band.StandardIdentifier);
                item.Band.Measurement = measurements.FirstOrDefault(mu => mu.Identifier == item.Band.MeasurementIdentifier);
            }

            return calStandardBands;
        }
    }
}
