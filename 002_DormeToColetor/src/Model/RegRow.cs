/*
 * Maps the rows of registration tables to reg_rows. Each row holds an index, an optional numeric
 * value and ten text slots. GetRowsByTables loads the rows of several tables at once.
 */
using DormeTo.Coletor.Helpers;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DormeTo.Coletor.Model
{
    [Table("reg_rows")]
    [Preserve(AllMembers = true)]
    public class RegRow : Base
    {
        public string TableIdentifier { get; set; }
        [Ignore]
        public RegTable Table { get; set; }
        public int Index { get; set; }
        public decimal? Value { get; set; }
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

        public static List<RegRow> GetRowsByTables(SQLiteConnection conn, List<RegTable> tables)
        {
            // Uses the same one-placeholder-per-identifier IN list as
            // RegColumn.GetColumnsByTables, and also skips removed rows. The rows come back in the
            // order SQLite returns them, since the query has no ORDER BY.
            var identifiers = tables.Select(t => (object)t.Identifier).ToArray();
            var query = $@"select rr.* from reg_rows rr where rr.Removed=0 and rr.TableIdentifier in ({string.Join(",", identifiers.Select(i => "?"))})";
            return conn.Query<RegRow>(query, identifiers).ToList();
        }
    }
}
