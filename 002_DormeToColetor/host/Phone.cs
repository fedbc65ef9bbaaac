/*
 * The part of the phone head that the shared code resolves, on this machine: what
 * Droid/MainActivity.OnCreate does (the Device flags, permissions granted, the platform set up,
 * `new App(draggableViewCell)`, start), and the services the Android head registers: IDbConfig
 * (the data folder), IReportSender (the report and a copy of the database go to the data folder's
 * outbox; a backup is restored from the data folder's import/database.db3) and IAndroidMethods
 * (closing the app ends the text screen's loop). The drag of a list row is the screen's `drag`.
 * What the phone's stand-ins answer is set from the environment: COLETOR_STORE_VERSION (the store's
 * latest version), COLETOR_NETWORK=none (no network) and COLETOR_POSITION="lat,lon".
 */
using System;
using System.Globalization;
using System.IO;
using DormeTo.Coletor.CustomRenderers;
using DormeTo.Coletor.CustomRenderers.DraggableList;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Helpers;
using Headless;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.LatestVersion;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DormeTo.Coletor.Host
{
    public static class Phone
    {
        /// <summary>
        /// Starts the app on the headless phone, with its data in dataFolder (COLETOR_DATA, else
        /// ./.coletor-data, when null).
        /// </summary>
        public static HeadlessScreen Start(string dataFolder = null)
        {
            if (dataFolder != null)
                FileSystem.AppDataDirectory = dataFolder;
            Directory.CreateDirectory(FileSystem.AppDataDirectory);
            var store = Environment.GetEnvironmentVariable("COLETOR_STORE_VERSION");
            CrossLatestVersion.StoreVersion = string.IsNullOrEmpty(store) ? null : Version.Parse(store);
            if (Environment.GetEnvironmentVariable("COLETOR_NETWORK") == "none")
                Connectivity.NetworkAccess = NetworkAccess.None;
            var position = Environment.GetEnvironmentVariable("COLETOR_POSITION")?.Split(',');
            if (position?.Length == 2)
                CrossGeolocator.DevicePosition = new Position(double.Parse(position[0], CultureInfo.InvariantCulture), double.Parse(position[1], CultureInfo.InvariantCulture));

            Device.SetFlags(new[] { "Expander_Experimental", "Shapes_Experimental", "AppTheme_Experimental", "IndicatorView_Experimental", "CarouselView_Experimental" });
            HeadlessPlatform.Init();
            DependencyService.Register<IDbConfig, DbConfig>();
            DependencyService.Register<IReportSender, ReportSender>();
            DependencyService.Register<IAndroidMethods, AndroidMethods>();

            var draggableViewCell = new DraggableViewCellEvents();
            var screen = HeadlessPlatform.Attach(new App(draggableViewCell));
            screen.Dragged += (from, to) => draggableViewCell.Drop(from, to);
            return screen;
        }

        public class DbConfig : IDbConfig
        {
            public string DBPath => FileSystem.AppDataDirectory;
        }

        public class ReportSender : IReportSender
        {
            public void SendReport(string message)
            {
                var outbox = Directory.CreateDirectory(Path.Combine(FileSystem.AppDataDirectory, "outbox", DateTime.Now.ToString("yyyyMMdd-HHmmss-fffffff"))).FullName;
                File.WriteAllText(Path.Combine(outbox, "report.txt"), message);
                File.Copy(Path.Combine(FileSystem.AppDataDirectory, "database.db3"), Path.Combine(outbox, "database.db3"));
            }

            public void ImportDatabase()
            {
                var backup = Path.Combine(FileSystem.AppDataDirectory, "import", "database.db3");
                if (File.Exists(backup))
                    File.Copy(backup, Path.Combine(FileSystem.AppDataDirectory, "database.db3"), true);
            }
        }

        public class AndroidMethods : IAndroidMethods
        {
            public void CloseApp() => HeadlessPlatform.Screen.Close();
        }

        public class DraggableViewCellEvents : IDraggableViewCell
        {
            public event EventHandler<int[]> OnDroopedFinish;

            public void Drop(int from, int to) => OnDroopedFinish?.Invoke(this, new[] { from, to });
        }
    }
}
