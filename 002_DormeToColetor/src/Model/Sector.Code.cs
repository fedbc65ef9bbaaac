using SQLite;

namespace DormeTo.Coletor.Model
{
    /// <summary>
    /// Code holds the server code.
    /// </summary>
    public partial class Sector
    {
        public long Id { get; set; }
        public long Code { get; set; }
    }
}
