using DormeTo.Coletor.Model;
using Xamarin.Forms;

namespace DormeTo.Coletor.CustomRenderers
{
    /// <summary>
    /// An Entry that knows the table column it fills, so focus handlers can log reads per column.
    /// </summary>
    public class CustomEntry : Entry
    {
        public RegColumn Column { get; set; }
    }
}
