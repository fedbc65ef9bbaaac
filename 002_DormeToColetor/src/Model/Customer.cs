/*
 * Stores customer rows (SQLite table "customers") with contact details per unit. Static lookups
 * find a customer by numeric Id or by string Identifier, or list a unit's customers.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace DormeTo.Coletor.Model
{
    [Table("customers")]
    [Preserve(AllMembers = true)]
    public partial class Customer:Base
    {
        public int Id { get; set; }
        public int UnitId { get; set; }
        [Ignore]
        public Unit Unit { get; set; }
        
        public string Name { get; set; }
        public string Phone { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string CalibrationsMessage {get;set;}
        
        /// <summary>
        /// Joined with ", " whatever is missing, so a null state gives "City, ".
        /// </summary>
        [Ignore]
        public string CityState => City + ", " + State;

        /// <summary>
        /// Returns null when nothing matches; these two lookups do not check the removed flag.
        /// </summary>
        public static Customer GetCustomerById(SQLiteConnection conn, int id)
        {
            return conn.Table<Customer>().Where(c => c.Id == id).FirstOrDefault();
        }
        public static Customer GetCustomerByIdentifier(SQLiteConnection conn, string customerIdentifier)
        {
            return conn.Table<Customer>().Where(c => c.Identifier == customerIdentifier).FirstOrDefault();
        }

        /// <summary>
        /// Returns only the unit's customers not marked removed, sorted by name.
        /// </summary>
        public static List<Customer> GetCustomers(SQLiteConnection conn, int unitId)
        {
            return conn.Table<Customer>().Where(c => !c.Removed && c.UnitId == unitId)
                .OrderBy(c => c.Name)
                .ToList();
        }
    }
}
