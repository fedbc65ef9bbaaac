using Xamarin.Forms;

namespace DormeTo.Coletor.CustomRenderers.DraggableList
{
    /// <summary>
    /// A ListView whose rows the platform renderer lets the user drag into a new order.
    /// </summary>
    public class DraggableListView : ListView
    {
    }
}
