using SQLite;

namespace DormeTo.Coletor.Model
{
    /// <summary>
    /// Code holds the server code.
    /// </summary>
    public partial class Customer
    {
        public long Code { get; set; }
    }
}
