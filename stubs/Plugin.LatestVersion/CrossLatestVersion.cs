/*
 * Stand-in for Xam.Plugin.LatestVersion, which no registry serves: CrossLatestVersion.Current with
 * IsUsingLatestVersion and OpenAppInStore, the members the app calls. There is no store here: the
 * store's latest version is StoreVersion, which the host sets (COLETOR_STORE_VERSION); while it is
 * unset it is the installed one (the version of the program that runs the app), so the installed
 * version compares as the latest. Opening the store only writes a line to the console log.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Plugin.LatestVersion.Abstractions;

namespace Plugin.LatestVersion
{
    public static class CrossLatestVersion
    {
        public static Version StoreVersion { get; set; }

        public static ILatestVersion Current { get; } = new LatestVersion();

        private class LatestVersion : ILatestVersion
        {
            private static Version InstalledVersion => (Assembly.GetEntryAssembly() ?? typeof(LatestVersion).Assembly).GetName().Version;

            private static Version StoreVersion => CrossLatestVersion.StoreVersion ?? InstalledVersion;

            public Task<bool> IsUsingLatestVersion()
            {
                return Task.FromResult(InstalledVersion >= StoreVersion);
            }

            public Task OpenAppInStore()
            {
                Console.Error.WriteLine($"[LatestVersion] open the store page of version {StoreVersion}");
                return Task.CompletedTask;
            }
        }
    }
}

namespace Plugin.LatestVersion.Abstractions
{
    public interface ILatestVersion
    {
        Task<bool> IsUsingLatestVersion();

        Task OpenAppInStore();
    }
}
