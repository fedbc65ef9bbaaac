/*
 * SQLite row for a shift: an auto-increment Id, a numeric code and a description.
 */
using SQLite;

namespace DormeTo.Coletor.Model
{
    public class Shift
    {
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }
        public long Code { get; set; }
        public string Description { get; set; }
    }
}
