/*
 * Maps instrument models to instruments_models. Each model is tied to an instrument type by
 * identifier. Both readers skip removed rows and sort by Name. One reader limits the result to a
 * single instrument type, and the other returns all models.
 */
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Helpers;
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace DormeTo.Coletor.Model
{
    [Table("instruments_models")]
    [Preserve(AllMembers = true)]
    public class InstrumentModel : Base
    {
        public string Name { get; set; }

        public string InstrumentTypeIdentifier { get; set; }

        [Ignore]
        public InstrumentType InstrumentType { get; set; }

        public bool IsChanged { get; set; }

        public static List<InstrumentModel> GetInstrumentModels(SQLiteConnection conn, string instrumentTypeIdentifier)
        {
            // The filter and ordering are written against the table query, so they are applied
            // before ToList builds the result.
            return conn.Table<InstrumentModel>().Where(it => !it.Removed && it.InstrumentTypeIdentifier == instrumentTypeIdentifier).OrderBy(it => it.Name).ToList();
        }

        public static List<InstrumentModel> GetAllInstrumentModels(SQLiteConnection conn)
        {
            return conn.Table<InstrumentModel>().Where(it => !it.Removed).OrderBy(it => it.Name).ToList();
        }
    }
}
