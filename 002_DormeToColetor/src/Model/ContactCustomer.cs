/*
 * Stores a customer contact's name, email and three phone numbers in the contact_customers table,
 * with other columns inherited from Base.
 */
using SQLite;

namespace DormeTo.Coletor.Model
{
    [Table("contact_customers")]
    [Preserve(AllMembers = true)]
    public class ContactCustomer:Base
    {
        public string Name { get; set; }
        
        public string Email { get; set; }
        
        public string CellPhone { get; set; }
        public string CommercialPhone { get; set; }
        public string ResidentialPhone { get; set; }
    }
}
