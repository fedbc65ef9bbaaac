using System;

namespace DormeTo.Coletor.CustomRenderers.DraggableList
{
    /// <summary>
    /// Given to App by the platform: raises OnDroopedFinish with {from, to} when a dragged row is
    /// dropped; a negative to means the drop was abandoned.
    /// </summary>
    public interface IDraggableViewCell
    {
        event EventHandler<int[]> OnDroopedFinish;
    }
}
