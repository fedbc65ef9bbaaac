using SQLite;

namespace DormeTo.Coletor.Model
{
    /// <summary>
    /// An accreditation area of the unit; PerformersIdentifiers lists the users who may perform its
    /// calibrations.
    /// </summary>
    [Table("accreditation_areas")]
    [Preserve(AllMembers = true)]
    public class AccreditationArea : Base
    {
        public string PerformersIdentifiers { get; set; }
        public int UnitId { get; set; }
    }
}
