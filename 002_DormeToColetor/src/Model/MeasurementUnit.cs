/*
 * Maps measurement units to measurement_units, linked to a physical quantity and a unit. It also
 * gives a combined display name.
 */
using DormeTo.Coletor.Helpers;
using Newtonsoft.Json;
using SQLite;

namespace DormeTo.Coletor.Model
{
    [Table("measurement_units")]
    [Preserve(AllMembers = true)]
    public class MeasurementUnit : Base
    {
        public string Name { get; set; }

        public string Abbreviation { get; set; }

        public string PhysicalQuantityIdentifier { get; set; }

        [Ignore]
        public PhysicalQuantity PhysicalQuantity { get; set; }

        public int UnitId { get; set; }

        [Ignore]
        public Unit Unit { get; set; }

        /// <summary>
        /// With an abbreviation this gives the decoded abbreviation, " - ", then Name. Otherwise it
        /// gives only Name. JsonIgnore keeps it out of serialized payloads.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public string FormatedName => !string.IsNullOrEmpty(this.Abbreviation) ? $"{this.Abbreviation.Decode()} - {this.Name}" : this.Name;
    }
}
