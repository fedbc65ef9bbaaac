using SQLite;

namespace DormeTo.Coletor.Model
{
    /// <summary>
    /// Lives in OperationNumber.cs but defines Shift.
    /// </summary>
    public class Shift
    {
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }
        public long Code { get; set; }
        public string Description { get; set; }
    }
}
