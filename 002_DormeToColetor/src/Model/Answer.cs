/*
 * Stores an answer option as a SQLite row keyed by an auto-increment Id, which JSON leaves out.
 * Tag is kept in memory only and is not stored.
 */
using Newtonsoft.Json;
using SQLite;

namespace DormeTo.Coletor.Model
{
    public class Answer
    {
        [JsonIgnore]
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }
        public long Code { get; set; }
        public string Description { get; set; }
        [Ignore]
        public object Tag { get; set; }
        public long QuestionCode { get; set; }
        public long CodeDivergency { get; set; }
        public bool IsDivergent { get; set; }
        public int Order { get; set; }

    }
}
