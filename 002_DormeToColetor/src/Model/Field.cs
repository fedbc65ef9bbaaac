/*
 * Stores one value of an additional field for the record named by FkIdentifier, with a separate
 * nullable column for each kind of value, and loads every non-removed field of a record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using SQLite;
using Newtonsoft.Json;

namespace DormeTo.Coletor.Model
{
    [Table("fields")]
    [Preserve(AllMembers = true)]
    public class Field:Base
    {
        /// <summary>
        /// Backing field for IsEmpty, which is neither stored in SQLite nor serialized to JSON.
        /// </summary>
        private bool _isEmpty;
        public string FkIdentifier { get; set; }
        public string AditionalFieldIdentifier { get; set; }
        [Ignore]
        public AditionalField AditionalField { get; set; }
        public decimal? ValueNumeric { get; set; }
        public decimal? ValueAngle { get; set; }
        public string ValueText { get; set; }
        public DateTime? ValueDate { get; set; }
        public string ValueItem { get; set; }
        [Ignore, JsonIgnore]
        public bool IsEmpty
        {
            get { return _isEmpty; }
            set { SetProperty(ref _isEmpty, value); }
        }

        public static List<Field> GetFields(SQLiteConnection conn, string instrument)
        {
            // Compares FkIdentifier with the instrument string, leaves out rows with the inherited
            // Removed flag, and returns the matches as a list.
            return conn.Table<Field>().Where(f => f.FkIdentifier == instrument && !f.Removed).ToList();
        }
    }
}
