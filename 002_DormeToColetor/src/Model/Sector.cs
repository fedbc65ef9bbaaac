/*
 * Stores named sectors per unit in the SQLite table "sectors". GetSectors returns the unit's
 * sectors not marked removed, sorted by name, leaving Unit unloaded.
 */
using DormeTo.Coletor.Helpers;
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace DormeTo.Coletor.Model
{
    [Table("sectors"), Preserve(AllMembers = true)]
    public partial class Sector : Base
    {
        public string Name { get; set; }

        public int UnitId { get; set; }
        [Ignore]
        public Unit Unit { get; set; }

        public static List<Sector> GetSectors(SQLiteConnection conn, int unitId)
        {
            return conn.Table<Sector>().Where(s => !s.Removed && s.UnitId == unitId).OrderBy(s => s.Name).ToList();
        }
    }
}
