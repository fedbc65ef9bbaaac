/*
 * Registered as the Xamarin.Forms dependency for IAndroidMethods. CloseApp starts the home screen
 * as a new task, which moves the app to the background without ending its process.
 */
using Android.Content;
using DormeTo.Coletor.CustomRenderers;
using DormeTo.Coletor.Droid.CustomRenderers;

[assembly: Xamarin.Forms.Dependency(typeof(AndroidMethods))]

namespace DormeTo.Coletor.Droid.CustomRenderers
{
    public class AndroidMethods : IAndroidMethods
    {
        public void CloseApp()
        { 
            Xamarin.Forms.Forms.Context.StartActivity(new Intent(Intent.ActionMain).AddCategory(Intent.CategoryHome).SetFlags(ActivityFlags.NewTask));
        }
    }
}
