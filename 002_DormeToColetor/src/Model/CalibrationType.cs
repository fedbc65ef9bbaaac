using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace DormeTo.Coletor.Model
{
    [Table("calibration_types")]
    [Preserve(AllMembers = true)]
    public class CalibrationType : Base
    {
        public string Name { get; set; }
        public int UnitId { get; set; }

        /// <summary>
        /// The unit's calibration types that are not removed, sorted by name.
        /// </summary>
        public static List<CalibrationType> GetCalibrationTypes(SQLiteConnection conn, int unitId)
        {
            return conn.Table<CalibrationType>().Where(ct => !ct.Removed && ct.UnitId == unitId).OrderBy(ct => ct.Name).ToList();
        }
    }
}
