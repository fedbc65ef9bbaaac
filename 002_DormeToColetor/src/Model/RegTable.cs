/*
 * Maps registration tables to reg_tables. A table holds the range, quantity and unit settings it
 * is built with, and links to its procedure revision and calibration type. Its columns, rows and
 * standard bands are Ignore lists that callers fill, for example from RegColumn and RegRow.
 */
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Helpers;
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace DormeTo.Coletor.Model
{
    [Table("reg_tables")]
    [Preserve(AllMembers = true)]
    public class RegTable : Base
    {
        public string ERevisionIdentifier { get; set; }
        [Ignore]
        public EProcedureRevision ERevision { get; set; }
        public string Name { get; set; }
        public int Sequence { get; set; }
        public string CalibrationTypeIdentifier { get; set; }
        [Ignore]
        public CalibrationType CalibrationType { get; set; }
        public decimal? MinValue { get; set; }
        public decimal? MaxValue { get; set; }
        public string PhysicalQuantityIdentifier { get; set; }
        [Ignore]
        public PhysicalQuantity PhysicalQuantity { get; set; }
        public string MeasurementUnitIdentifier { get; set; }
        public EModeType ReferenceModeType { get; set; }
        public bool IsHexagesimal { get; set; }
        [Ignore]
        public MeasurementUnit MeasurementUnit { get; set; }
        [Ignore]
        public List<RegColumn> Columns { get; set; }
        [Ignore]
        public List<RegRow> Rows { get; set; }
        [Ignore]
        public List<RegStandardBand> StandardBands { get; set; }

        /// <summary>
        /// This is an iterator, so nothing is queried until the result is enumerated. The
        /// connection must still be open at that point, and each new enumeration runs the queries
        /// again.
        /// </summary>
        public static IEnumerable<RegTable> GetTables(SQLiteConnection conn, List<string> identifiers)
        {
            // All revisions are read once and matched to tables in memory. A table with no
            // matching revision gets a null ERevision.
            var revisions = conn.Table<EProcedureRevision>().ToList();

            var args = identifiers.Cast<object>().ToArray();
            // Builds one "?" per requested identifier and binds them as arguments. Removed rows
            // are not excluded.
            var query = $@"select rt.* from reg_tables rt where rt.Identifier in ({string.Join(",", args.Select(a => "?"))})";
            var tables = conn.Query<RegTable>(query, args).ToList();
            foreach (var table in tables)
            {
                table.ERevision = revisions.FirstOrDefault(r => r.Identifier == table.ERevisionIdentifier);
                yield return table;
            }                
        }
    }
}
