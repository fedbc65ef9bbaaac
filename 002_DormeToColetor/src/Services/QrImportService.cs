/*
 * Builds a QR scanner page only when the device is online, the server is reachable and camera
 * permission is granted. Otherwise it shows the matching alert (none when permission is refused)
 * and returns null, so callers must check for null before pushing. The options follow the user's
 * front-camera setting.
 */
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Resources;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace DormeTo.Coletor.Services
{
    public class QrImportService
    {
        public static async Task<ZXingScannerPage> GetScanPage()
        {
            var connection = new ApiSync().IsOnline();
            if (connection == EConnection.InternetOffline)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ServiceUnavailable, "OK");
                return null;
            }
            else if (connection == EConnection.ApiOffline)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ApiProblem, "OK");
                return null;
            }
            var cameraPermission = await Util.CheckPermissionCameraPermissionStatus();
            if (!cameraPermission)
                return null;

            return new ZXingScannerPage(Util.GetScanningOptions(App.CurrentUser.FrontCamera));
        }
    }
}
