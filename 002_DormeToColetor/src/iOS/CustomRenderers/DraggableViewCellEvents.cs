using System;
using DormeTo.Coletor.CustomRenderers.DraggableList;

namespace DormeTo.Coletor.iOS.CustomRenderers
{
    /// <summary>
    /// The IDraggableViewCell that AppDelegate hands to App: iOS has no drag renderer here, so no
    /// drop is ever reported.
    /// </summary>
    public class DraggableViewCellEvents : IDraggableViewCell
    {
        public event EventHandler<int[]> OnDroopedFinish { add { } remove { } }
    }
}
