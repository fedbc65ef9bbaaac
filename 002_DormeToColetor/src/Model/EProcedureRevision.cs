/*
 * Persists one numbered revision of a procedure, linked by its identifier, with instrument types
 * and customers each kept in a single string column.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using SQLite;
using Newtonsoft.Json;

namespace DormeTo.Coletor.Model
{
    [Table("e_procedures_revisions")]
    [Preserve(AllMembers = true)]
    public class EProcedureRevision: Base
    {
        public string EProcedureIdentifier { get; set; }
		public int NumberRevision { get; set; }
		public string Code { get; set; }
		public string Name { get; set; }
        public string Description { get; set; }
        public string InstrumentTypesIdentifiers { get; set; }
        public string CustomersIdentifiers { get; set; }
        public int UnitId { get; set; }
        public string CalibrationTypeIdentifier { get; set; }
        /// <summary>
        /// Unit and Tables are marked Ignore, so SQLite neither stores nor loads them, and they
        /// stay null until code outside the table mapping fills them.
        /// </summary>
        [Ignore]
        public Unit Unit { get; set; }
        [Ignore]
        public List<RegTable> Tables { get; set; }
        
        /// <summary>
        /// JSON reads and writes this as IsAssay, while the C# property and SQLite column keep the
        /// name IsEssay.
        /// </summary>
        [JsonProperty("IsAssay")]
        public bool IsEssay { get; set; }
    }
}
