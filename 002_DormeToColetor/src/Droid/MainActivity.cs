/*
 * Starts the app on Android. OnCreate sets the tab and toolbar layouts and the Forms feature
 * flags, starts the current-activity tracker and asks for any missing location and camera
 * permission. It then initialises Xamarin.Essentials, Forms and the popup and QR scanner
 * platforms, and loads the shared App. Permission answers come back through
 * OnRequestPermissionsResult, which hands them to both permission libraries so their awaited
 * requests finish. Back presses go through the popup library, and a started activity's result that
 * carries a "Result" integer is passed on to RequestResult subscribers.
 */
using System;

using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Content;
using Android.Content.PM;
using Android.Widget;
using DormeTo.Coletor.Droid.CustomRenderers;
using DormeTo.Coletor.Helpers;
using Xamarin.Forms;
using Plugin.Permissions;
using AndroidX.Core.Content;
using Android;
using AndroidX.Core.App;

namespace DormeTo.Coletor.Droid
{
    [Activity(Label = "Coletor", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Raised from OnActivityResult with the "Result" integer of the returned intent; the
        /// activity is the sender.
        /// </summary>
        public event EventHandler<int> RequestResult;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            // Forms feature flags must be set before Forms.Init further down for the flagged
            // controls to be usable.
            Device.SetFlags(new[] { "Expander_Experimental", "Shapes_Experimental", "AppTheme_Experimental", "IndicatorView_Experimental", "CarouselView_Experimental" });
            // Plugin.Permissions (the location requests below) and Plugin.Geolocator find the
            // activity through CurrentActivity.
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Init(this, savedInstanceState);


            // Fine location is checked first. When it is missing, one system request covers
            // location and camera together, and the plugin location requests are started as well.
            // Camera alone is asked for only when location is already granted. Both system
            // requests use request code 100.
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.AccessFineLocation) != Permission.Granted)
            {
                RequestPermissions(new[] { Manifest.Permission.AccessFineLocation, Manifest.Permission.Camera }, 100);
                // The task is discarded, so OnCreate carries on at once instead of waiting for the
                // user's answers.
                _ = AskPermissionLocation();
            } 
            else if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.Camera) != Permission.Granted)
            {
                RequestPermissions(new[] { Manifest.Permission.Camera }, 100);
            }

            // Essentials and Forms are initialised after the base activity is created and before
            // LoadApplication, because the App built there relies on them.
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            // The popup pages and the QR scanner page need their platform parts.
            Rg.Plugins.Popup.Popup.Init(this);
            ZXing.Net.Mobile.Forms.Android.Platform.Init();

            // The shared DraggableViewCellEvents instance is handed to the App when it is built.
            LoadApplication(new App(DraggableViewCellEvents.Current));
        }

        /// <summary>
        /// Requests the three location permissions from the plugin one after another. Returns true
        /// once all three awaits finish, whatever the user chose, and false if any request throws.
        /// </summary>
        public static async System.Threading.Tasks.Task<bool> AskPermissionLocation()
        {
            try
            {
                await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Location);
                await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.LocationAlways);
                await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.LocationWhenInUse);
                return true;
            }
            catch { return false; }
        }
        /// <summary>
        /// Forwards results to the permissions plugin and to Xamarin.Essentials, so their pending
        /// permission requests (RequestPermissionsAsync, Permissions.RequestAsync) can complete.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Back goes to the top popup page first (its OnBackButtonPressed), as Rg.Plugins.Popup
        /// asks; without one it goes to the Forms pages.
        /// </summary>
        public override void OnBackPressed()
        {
            Rg.Plugins.Popup.Popup.SendBackPressed(base.OnBackPressed);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Intents without a "Result" extra, or no intent at all, raise nothing. The 0 default
            // of GetIntExtra is never reached because the extra is checked first.
            if (data != null && data.HasExtra("Result"))
                RequestResult(this, data.GetIntExtra("Result", 0));
        }
    }
}
