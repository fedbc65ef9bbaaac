using System.Collections.Generic;
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Helpers;
using SQLite;

namespace DormeTo.Coletor.Model
{
    /// <summary>
    /// An extra field the unit asks for on instruments of some types. The types come from the
    /// server in InstrumentTypes and are kept in the link table aditional_fields_inst_types.
    /// </summary>
    [Table("aditional_fields")]
    [Preserve(AllMembers = true)]
    public class AditionalField : Base
    {
        public string Name { get; set; }
        public EFieldType FieldType { get; set; }
        public bool IsRequired { get; set; }
        public int Sequence { get; set; }
        /// <summary>
        /// The options of a List field, separated by ';'.
        /// </summary>
        public string Items { get; set; }
        public int UnitId { get; set; }
        [Ignore]
        public List<InstrumentType> InstrumentTypes { get; set; }

        public static List<AditionalField> GetAditionalFields(SQLiteConnection conn, string instrumentTypeIdentifier)
        {
            return conn.Query<AditionalField>(@"select af.* from aditional_fields af
                         inner join aditional_fields_inst_types afit on (afit.AditionalFieldIdentifier=af.Identifier)
                         where af.Removed=0 and afit.InstrumentTypeIdentifier=?", instrumentTypeIdentifier);
        }

        /// <summary>
        /// A new, empty value of this field.
        /// </summary>
        public Field GetField()
        {
            return new Field
            {
                Identifier = Util.GetIdentifier(),
                AditionalFieldIdentifier = Identifier,
                AditionalField = this
            };
        }
    }
}
