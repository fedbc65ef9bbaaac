/*
 * Maps links between a registration table and a standard band to reg_standard_bands. ColumnsRows
 * is kept as a single string.
 */
using SQLite;

namespace DormeTo.Coletor.Model
{
    [Table("reg_standard_bands")]
    [Preserve(AllMembers = true)]
    public class RegStandardBand : Base
    {
        public string TableIdentifier { get; set; }
        [Ignore]
        public RegTable Table { get; set; }
        public string StandardBandIdentifier { get; set; }
        public string ColumnsRows { get; set; }
    }
}
