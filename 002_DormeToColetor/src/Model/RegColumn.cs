/*
 * Maps the columns of registration tables to reg_columns. It loads the columns of several tables
 * in one query and turns a column's order and type into an arrow image name, a background color
 * and a type label. The color comes from the current user's unit settings, so App.CurrentUser and
 * its Unit must be set before GetBackgroundColor is called.
 */
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Helpers;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace DormeTo.Coletor.Model
{
    [Table("reg_columns")]
    [Preserve(AllMembers = true)]
    public class RegColumn : Base
    {
        public string TableIdentifier { get; set; }
        [Ignore]
        public RegTable Table { get; set; }
        public int Index { get; set; }
        public EColumnType Type { get; set; }
        public EColumnOrder Order { get; set; }
        public string Header { get; set; }
        public bool Visible { get; set; }

        public static List<RegColumn> GetColumnsByTables(SQLiteConnection conn, IEnumerable<RegTable> tables)
        {
            // Identifiers are boxed to object because they are passed as the argument array of the
            // query.
            var identifiers = tables.Select(t => (object)t.Identifier).ToArray();
            // Writes one "?" placeholder per table and binds the identifiers to them, so
            // identifier text never enters the SQL. For example, three tables give "in (?,?,?)".
            // Removed columns are excluded.
            var query = $@"select rc.* from reg_columns rc where rc.Removed=0 and rc.TableIdentifier in ({string.Join(",", identifiers.Select(i => "?"))})";
            return conn.Query<RegColumn>(query, identifiers).ToList();
        }

        public string GetArrowImage()
        {
            // Maps each order direction to an image name. Any other value gives an empty string.
            switch (this.Order)
            {
                case EColumnOrder.ToDown:
                    return "arrow_down";
                case EColumnOrder.ToUp:
                    return "arrow_up";
                case EColumnOrder.ToSide:
                    return "arrow_right";
                case EColumnOrder.ToBackSide:
                    return "arrow_left";
                default:
                    return "";
            }
        }

        public Color GetBackgroundColor()
        {
            // SMC and SMP columns use the hex colors configured on the current user's unit. Every
            // other type is white.
            switch (this.Type)
            {
                case EColumnType.SMC:
                    return Color.FromHex(App.CurrentUser.Unit.ColorSMC);
                case EColumnType.SMP:
                    return Color.FromHex(App.CurrentUser.Unit.ColorSMP);
                default:
                    return Color.White;
            }
        }

        public string GetColumnType()
        {
            // Only SMC and SMP have a label. Text, Result and any other type give null.
            switch (this.Type)
            {
                case EColumnType.SMC:
                    return "SMC";
                case EColumnType.SMP:
                    return "SMP";
                case EColumnType.Text:
                    return null;
                case EColumnType.Result:
                    return null;
                default:
                    return null;
            }
        }
    }
}
