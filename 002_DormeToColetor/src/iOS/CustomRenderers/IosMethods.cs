/*
 * Gives shared code the iOS build number, read from the CFBundleVersion entry of the app's
 * Info.plist and returned as a string.
 */
using Foundation;
using DormeTo.Coletor.CustomRenderers;
using DormeTo.Coletor.iOS.CustomRenderers;

[assembly: Xamarin.Forms.Dependency(typeof(IosMethods))]
namespace DormeTo.Coletor.iOS.CustomRenderers
{
    public class IosMethods : IIOsMethods
    {
        public object GetBuildVersionCode()
        {
            var dict = NSBundle.MainBundle.InfoDictionary;
            return dict[new NSString("CFBundleVersion")].ToString();
        }
    }
}
