using Xamarin.Forms;

namespace DormeTo.Coletor.CustomRenderers.DraggableList
{
    /// <summary>
    /// A row of DraggableListView that can be dragged.
    /// </summary>
    public class DraggableViewCell : ViewCell
    {
    }
}
