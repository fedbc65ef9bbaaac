using System;
using Android.Content;
using Android.Views;
using DormeTo.Coletor.CustomRenderers.DraggableList;
using DormeTo.Coletor.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(DraggableListView), typeof(DraggableListViewRenderer))]

namespace DormeTo.Coletor.Droid.CustomRenderers
{
    /// <summary>
    /// The IDraggableViewCell that MainActivity hands to App: every DraggableListViewRenderer
    /// raises OnDroopedFinish through this one instance.
    /// </summary>
    public class DraggableViewCellEvents : IDraggableViewCell
    {
        public static readonly DraggableViewCellEvents Current = new DraggableViewCellEvents();

        public event EventHandler<int[]> OnDroopedFinish;

        public void DroopedFinish(int from, int to)
        {
            OnDroopedFinish?.Invoke(this, new[] { from, to });
        }
    }

    /// <summary>
    /// A long press on a row starts an Android drag of that row; the drop raises OnDroopedFinish
    /// with {from, to} as item indices (the Forms header row is not counted). A drop on no row
    /// gives a negative to, which the subscriber takes as an abandoned drag; a drop on the footer
    /// row gives the last item.
    /// </summary>
    public class DraggableListViewRenderer : ListViewRenderer
    {
        private int _from;

        public DraggableListViewRenderer(Context context) : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ListView> e)
        {
            base.OnElementChanged(e);

            // The native list is created once, for the first element.
            if (e.OldElement != null)
                return;

            Control.ItemLongClick += (sender, args) =>
            {
                _from = args.Position - Control.HeaderViewsCount;
                args.View.StartDrag(null, new Android.Views.View.DragShadowBuilder(args.View), null, 0);
            };
            Control.Drag += (sender, args) =>
            {
                if (args.Event.Action == DragAction.Drop)
                {
                    var to = Control.PointToPosition((int)args.Event.GetX(), (int)args.Event.GetY()) - Control.HeaderViewsCount;
                    var last = Control.Count - Control.HeaderViewsCount - Control.FooterViewsCount - 1;
                    DraggableViewCellEvents.Current.DroopedFinish(_from, Math.Min(to, last));
                }
            };
        }
    }
}
