using SQLite;

namespace DormeTo.Coletor.Model
{
    /// <summary>
    /// Local table keyed by Id; Code holds the server code.
    /// </summary>
    public class Customer
    {
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }
        public long Code { get; set; }
        public string Name { get; set; }
    }
}
