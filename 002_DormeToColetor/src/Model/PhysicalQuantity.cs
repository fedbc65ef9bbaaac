/*
 * Maps physical quantities to physical_quantities, each belonging to a unit through UnitId.
 */
using SQLite;

namespace DormeTo.Coletor.Model
{
    [Table("physical_quantities")]
    [Preserve(AllMembers = true)]
    public class PhysicalQuantity : Base
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public int UnitId { get; set; }

        [Ignore]
        public Unit Unit { get; set; }
    }
}
