/*
 * SQLite row linking a question, by code and by string id, to one chosen answer code.
 */
using SQLite;

namespace DormeTo.Coletor.Model
{
    public class ChooseAnswer
    {
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }
        public long CodeQuestion { get; set; }
        public string IdQuestion { get; set; }
        public long CodeAnswer { get; set; }
    }
}
