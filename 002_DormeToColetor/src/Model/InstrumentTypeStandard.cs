/*
 * Link table pairing an instrument type with a standard by their identifiers. Unlike the other
 * models it does not derive from Base, and it uses its own auto-increment integer key.
 */
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Helpers;
using SQLite;
using Xamarin.Forms;

namespace DormeTo.Coletor.Model
{
    [Table("instrument_type_standards")]
    [Preserve(AllMembers = true)]
    public class InstrumentTypeStandard
    {
		[AutoIncrement]
		[PrimaryKey]
        public int Id { get; set; }
        public string InstrumentTypeIdentifier { get; set; }
        public string StandardIdentifier { get; set; }
	}
}
