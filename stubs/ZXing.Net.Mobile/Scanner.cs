/*
 * Stand-in for ZXing.Net.Mobile (ZXing.Mobile) and ZXing.Net.Mobile.Forms, which no registry
 * serves. The camera is a device: instead of decoding camera frames, ZXingScannerPage takes the
 * text the headless platform's `scan` command gives it as the code the camera read, and raises
 * OnScanResult with a ZXing.Result (from the served ZXing.Net) while it is scanning. As in the real
 * page, scanning starts when the page appears and stops when it disappears.
 */
using System.Text;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool? UseFrontCameraIfAvailable { get; set; }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerPage : ContentPage
    {
        private readonly MobileBarcodeScanningOptions _options;

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; }

        public ZXingScannerPage(MobileBarcodeScanningOptions options = null)
        {
            _options = options ?? new MobileBarcodeScanningOptions();
            var camera = _options.UseFrontCameraIfAvailable == true ? "front" : "rear";
            Content = new Label { Text = $"Scanner ({camera} camera): waiting for a code" };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            IsScanning = false;
            base.OnDisappearing();
        }

        // The camera read `text`: reported as a QR code.
        public bool Read(string text)
        {
            if (!IsScanning)
                return false;
            OnScanResult?.Invoke(new Result(text, Encoding.UTF8.GetBytes(text), new ResultPoint[0], BarcodeFormat.QR_CODE));
            return true;
        }
    }
}
