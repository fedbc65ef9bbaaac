/*
 * Maps instrument types to instrument_types, each belonging to a unit through UnitId. The related
 * lists and area are Ignore properties that callers fill. GetInstrumentTypes picks the types shown
 * for one unit.
 */
using DormeTo.Coletor.Helpers;
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace DormeTo.Coletor.Model
{
    [Table("instrument_types")]
    [Preserve(AllMembers = true)]
    public class InstrumentType : Base
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsSample { get; set; }
        public bool AllowAngularColumn { get; set; }
        public string AccreditationAreaIdentifier { get; set; }
        [Ignore]
        public AccreditationArea AccreditationArea { get; set; }
        public int UnitId { get; set; }
        [Ignore]
        public Unit Unit { get; set; }
        [Ignore]
        public List<Standard> Standards { get; set; }
        [Ignore]
        public List<InstrumentTypeParameter> Parameters { get; set; }
        [Ignore]
        public List<InstrumentModel> InstrumentModels { get; set; }

        public static List<InstrumentType> GetInstrumentTypes(SQLiteConnection conn, int unitId, bool isSample = false)
        {
            // Reads the whole table first, so the filter and sort below run in memory over every
            // row.
            var list = conn.Table<InstrumentType>().ToList();
            // Keeps rows that are not removed and that match the unit. Because isSample defaults
            // to false, sample types are left out unless a caller asks for them.
            return list.Where(it => !it.Removed && it.UnitId == unitId && it.IsSample == isSample).OrderBy(it => it.Name).ToList();
        }
    }
}
