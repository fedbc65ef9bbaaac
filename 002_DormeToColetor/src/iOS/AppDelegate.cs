using DormeTo.Coletor.iOS.CustomRenderers;
using Foundation;
using UIKit;
using Xamarin.Forms;

namespace DormeTo.Coletor.iOS
{
    /// <summary>
    /// The iOS start: does what Droid/MainActivity does (the Device flags, the platform parts of
    /// Forms, the popups and the QR scanner, then the app).
    /// </summary>
    [Register("AppDelegate")]
    public class AppDelegate : global::Xamarin.Forms.Platform.iOS.FormsApplicationDelegate
    {
        static void Main(string[] args)
        {
            UIApplication.Main(args, null, typeof(AppDelegate));
        }

        public override bool FinishedLaunching(UIApplication app, NSDictionary options)
        {
            Device.SetFlags(new[] { "Expander_Experimental", "Shapes_Experimental", "AppTheme_Experimental", "IndicatorView_Experimental", "CarouselView_Experimental" });
            Rg.Plugins.Popup.Popup.Init();
            global::Xamarin.Forms.Forms.Init();
            ZXing.Net.Mobile.Forms.iOS.Platform.Init();

            LoadApplication(new App(new DraggableViewCellEvents()));

            return base.FinishedLaunching(app, options);
        }
    }
}
