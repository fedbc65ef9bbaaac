using SQLite;
namespace DormeTo.Coletor.Model
{
    /// <summary>
    /// Stored as its own table; Tag is an object and so is not stored.
    /// </summary>
    public class Attachment
    { 
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }
        public string Description { get; set; }
        public long AttachCode { get; set; }
        public string Archive { get; set; }
        public string Link { get; set; }
        [Ignore]
        public object Tag { get; set; }
    }
}
