using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using ZXing.Mobile;

namespace DormeTo.Coletor.Helpers
{
    public static class Util
    {
        public static Random Random { get; set; }

        /// <summary>
        /// A new identifier for a row created on the device.
        /// </summary>
        public static string GetIdentifier()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// The number of decimal places the value needs, trailing zeros left out: 1.500 gives 1.
        /// </summary>
        public static int GetDecimalPlaces(decimal value)
        {
            var normalized = value / 1.000000000000000000000000000000000m;
            return (decimal.GetBits(normalized)[3] >> 16) & 0xFF;
        }

        /// <summary>
        /// The multiple of by nearest to value.
        /// </summary>
        public static decimal Roundby(decimal value, decimal by)
        {
            return Math.Round(value / by, MidpointRounding.AwayFromZero) * by;
        }

        public static bool IsConnected()
        {
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }

        public static void TrackEvent(string eventName, Dictionary<string, string> properties = null)
        {
            Analytics.TrackEvent(eventName, properties);
        }

        public static MobileBarcodeScanningOptions GetScanningOptions(bool frontCamera)
        {
            return new MobileBarcodeScanningOptions
            {
                UseFrontCameraIfAvailable = frontCamera
            };
        }

        public static Task<bool> CheckPermissionCameraPermissionStatus()
        {
            return CheckPermissionStatus<Permissions.Camera>();
        }

        public static Task<bool> CheckPermissionStoragePermissionStatus()
        {
            return CheckPermissionStatus<Permissions.StorageWrite>();
        }

        /// <summary>
        /// Asks for the permission when it is not granted yet; true when it is granted.
        /// </summary>
        private static async Task<bool> CheckPermissionStatus<T>() where T : Permissions.BasePermission, new()
        {
            var status = await Permissions.CheckStatusAsync<T>();
            if (status != PermissionStatus.Granted)
                status = await Permissions.RequestAsync<T>();
            return status == PermissionStatus.Granted;
        }
    }
}
