using SQLite;

namespace DormeTo.Coletor.Model
{
    /// <summary>
    /// Tag is an object and so is not stored.
    /// </summary>
    public class QuestionOption
    {
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }
        public long Code { get; set; }
        public string Description { get; set; }
        [Ignore]
        public object Tag { get; set; }
        public bool IsControl { get; set; }
        public long ResponseTypeCode { get; set; }
    }
}
