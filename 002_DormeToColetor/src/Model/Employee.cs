/*
 * SQLite row for an employee: an auto-increment Id and a numeric code.
 */
using SQLite;

namespace DormeTo.Coletor.Model
{
    public class Employee
    {
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }
        public long Code { get; set; }

    }
}
