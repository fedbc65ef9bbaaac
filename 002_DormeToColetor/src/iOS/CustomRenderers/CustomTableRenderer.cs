/*
 * Replaces the native iOS table of every Xamarin.Forms ListView with a CustomUITableView, built
 * from the old and new elements and a 1×1 starting frame on each element change.
 */
using CoreGraphics;
using Foundation;
using DormeTo.Coletor.CustomRenderers;
using DormeTo.Coletor.iOS.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;

[assembly: ExportRenderer(typeof(ListView), typeof(CustomTableRenderer))]

namespace DormeTo.Coletor.iOS.CustomRenderers
{
    public class CustomTableRenderer : ListViewRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            var tableView = new CustomUITableView(e.OldElement, Element, new CoreGraphics.CGRect(0, 0, 1, 1));

            SetNativeControl(tableView);
        }
    }
}
