/*
 * Maps the suppliers table, whose list for a unit leaves out removed rows and is sorted by name.
 * Alongside it are plain transfer types: old/new identifier pairs, a sync result that groups those
 * pairs per entity with the collection returns, and a locally stored token whose properties map to
 * the JSON keys access_token, token_type and expires_at.
 */
using DormeTo.Coletor.Helpers;
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace DormeTo.Coletor.Model
{
    [Table("suppliers"), Preserve(AllMembers = true)]
    public class Supplier : Base
    {
        public string Name { get; set; }
        public string Cnpj { get; set; }

        public int UnitId { get; set; }
        [Ignore]
        public Unit Unit { get; set; }

        public bool IsChanged { get; set; }

        public static List<Supplier> GetSuppliers(SQLiteConnection conn, int unitId)
        {
            return conn.Table<Supplier>().Where(s => !s.Removed && s.UnitId == unitId).OrderBy(s => s.Name).ToList();
        }
    }
    public class SyncReplace
    {
        public string Old { get; set; }

        public string New { get; set; }
    }
    /// <summary>
    /// Supplier and InstrumentModel each list identifier replacements as Old/New pairs.
    /// </summary>
    public class SyncResult
    {
        public List<CollectionReturn> Collection { get; set; }

        public List<SyncReplace> Supplier { get; set; }

        public List<SyncReplace> InstrumentModel { get; set; }
    }
    [Table("Token"), Preserve(AllMembers = true)]
    public class Token
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("expires_at")]
        public string ExpiresAt { get; set; }

        /// <summary>
        /// Every string starts as empty rather than null, and Id starts at 0 so that auto-increment
        /// can assign it.
        /// </summary>
        public Token()
        {
            Id = 0;
            AccessToken = "";
            TokenType = "";
            ExpiresAt = "";
        }
    }
}
