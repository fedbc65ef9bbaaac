/*
 * Maps customer sectors to SQLite and loads the sectors belonging to one customer.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace DormeTo.Coletor.Model
{
    [Table("customer_sector")]
    [Preserve(AllMembers = true)]
    public class CustomerSector:Base
    {
        public string Name { get; set; }
		public int CustomerId { get; set; }
        
        internal static IEnumerable<CustomerSector> GetCustomerSectors(SQLiteConnection conn, int id)
        {
            // Skips rows whose inherited Removed flag is set, and ToList runs the query at once,
            // giving an empty list when nothing matches.
            return conn.Table<CustomerSector>().Where(c => c.CustomerId == id && !c.Removed).ToList();
        }

    }
}
