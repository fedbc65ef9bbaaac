/*
 * Stand-in for Xam.Plugin.Geolocator, which no registry serves: CrossGeolocator.Current,
 * DesiredAccuracy, GetPositionAsync and Position, the members the app calls. There is no GPS here:
 * the device's position is CrossGeolocator.DevicePosition, which the host or a test sets. While it
 * is unset the device has no fix and GetPositionAsync fails, as a phone without a fix does.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static Position DevicePosition { get; set; }

        public static IGeolocator Current { get; } = new Geolocator();

        private class Geolocator : IGeolocator
        {
            public double DesiredAccuracy { get; set; } = 100;

            public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
            {
                var fix = DevicePosition;
                if (fix == null)
                    return Task.FromException<Position>(new InvalidOperationException("No position: the host has set none."));
                return Task.FromResult(new Position(fix.Latitude, fix.Longitude));
            }
        }
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }

        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
    }

    public class Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}
