/*
 * Maps roles to roles, storing only a name beyond the Base fields.
 */
using DormeTo.Coletor.Helpers;
using SQLite;

namespace DormeTo.Coletor.Model
{
    [Table("roles")]
    [Preserve(AllMembers = true)]
    public class Role : Base
    {
        public string Name { get; set; }
    }
}
