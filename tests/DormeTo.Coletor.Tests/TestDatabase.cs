/*
 * Gives each test its own app database folder, created under the system temp path with a new Guid
 * in its name. The constructor registers this object as IDbConfig, so Database takes its path from
 * DBPath. Reading Device.PlatformServices throws InvalidOperationException when none is set, and
 * only then is BarePlatformServices installed, so services already set are kept. Tests nest their
 * connection inside the TestDatabase using, so the connection is disposed before the folder is
 * deleted.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DormeTo.Coletor.Db;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DormeTo.Coletor.Tests
{
    /// <summary>
    /// Points the app's Database at database.db3 in a fresh temp folder (through IDbConfig, as the
    /// platform does) and deletes the folder afterwards. DependencyService needs platform services:
    /// a bare set is given only when none is set yet.
    /// </summary>
    public class TestDatabase : IDisposable, IDbConfig
    {
        /// <summary>
        /// Set once for each instance, so the folder exists before the constructor body runs.
        /// </summary>
        public string DBPath { get; } = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "coletor-" + Guid.NewGuid())).FullName;

        public TestDatabase()
        {
            try
            {
                _ = Device.PlatformServices;
            }
            catch (InvalidOperationException)
            {
                Device.PlatformServices = new BarePlatformServices();
            }
            DependencyService.RegisterSingleton<IDbConfig>(this);
        }

        /// <summary>
        /// Recursive, so database.db3 and any other files in the folder go with it.
        /// </summary>
        public void Dispose() => Directory.Delete(DBPath, true);

        /// <summary>
        /// BeginInvokeOnMainThread runs the action at once on the calling thread, and no invoke is
        /// ever required; every other method throws NotSupportedException.
        /// </summary>
        class BarePlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => false;
            public string RuntimePlatform => "Test";
            public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
            public Assembly[] GetAssemblies() => new Assembly[0];
            public void BeginInvokeOnMainThread(Action action) => action();
            public Ticker CreateTicker() => throw new NotSupportedException();
            public string GetHash(string input) => throw new NotSupportedException();
            public string GetMD5Hash(string input) => throw new NotSupportedException();
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => throw new NotSupportedException();
            public Color GetNamedColor(string name) => throw new NotSupportedException();
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) => throw new NotSupportedException();
            public void QuitApplication() => throw new NotSupportedException();
            public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
        }
    }
}
