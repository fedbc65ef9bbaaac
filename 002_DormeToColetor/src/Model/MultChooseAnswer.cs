/*
 * SQLite row pairing a question's code and string id with one answer code, under its own
 * auto-increment Id.
 */
using SQLite;

namespace DormeTo.Coletor.Model
{
    public class MultChooseAnswer
    {
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }
        public long CodeQuestion { get; set; }
        public long CodeAnswer { get; set; }
        public string IdQuestion { get; set; }
    }
}
