using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace DormeTo.Coletor.Model
{
    /// <summary>
    /// The value given to an instrument type parameter, either for a whole collection
    /// (CollectionIdentifier) or for one of its tables (TableIdentifier).
    /// </summary>
    [Table("cal_parameters")]
    [Preserve(AllMembers = true)]
    public class CalParameter : Base
    {
        public string CollectionIdentifier { get; set; }
        public string TableIdentifier { get; set; }
        public string ParameterIdentifier { get; set; }
        [Ignore]
        public InstrumentTypeParameter Parameter { get; set; }
        public string ValueText { get; set; }
        public DateTime? ValueDate { get; set; }
        public decimal? ValueNumeric { get; set; }

        public static List<CalParameter> GetCollectionParameters(SQLiteConnection conn, string collectionIdentifier)
        {
            return conn.Table<CalParameter>().Where(p => !p.Removed && p.CollectionIdentifier == collectionIdentifier).ToList();
        }
    }
}
