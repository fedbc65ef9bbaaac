/*
 * Stand-in for the phone (the Android head's device and renderer), so the shared Xamarin.Forms
 * app runs on .NET without a screen. HeadlessPlatform gives Xamarin.Forms the platform services a
 * phone gives it (RuntimePlatform "Android", font sizes, no animations, a phone idiom) and one UI
 * loop: work posted to the main thread is queued and run by Pump, and async code started from the
 * loop comes back to it. HeadlessScreen (Attach) plays the renderer and the user: see its file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Headless
{
    public static class HeadlessPlatform
    {
        private static bool _initialised;

        internal static UiLoop Loop { get; private set; }

        public static HeadlessScreen Screen { get; private set; }

        // How long Pump waits for the app's pending async work (server calls) before it gives up.
        public static TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);

        // Call before `new App(...)`, on the thread that will drive the app: it becomes the UI thread.
        public static void Init()
        {
            if (!_initialised)
            {
                Device.PlatformServices = new PlatformServices();
                Device.Info = new PhoneInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                Ticker.SetDefault(new NoAnimationTicker());
                _initialised = true;
            }
            Loop = new UiLoop();
            SynchronizationContext.SetSynchronizationContext(Loop);
        }

        // Call after `new App(...)`: starts the app and shows its main page, as the phone does.
        public static HeadlessScreen Attach(Application app)
        {
            Screen?.Detach();
            Screen = new HeadlessScreen(app);
            return Screen;
        }

        private sealed class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => SynchronizationContext.Current != Loop;

            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => Loop.Post(_ => action(), null);

            public Ticker CreateTicker() => new NoAnimationTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

            // Android's sizes in scaled pixels.
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Header: return 96;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            // Nothing is drawn: every native view measures the same.
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException("No network images on the headless platform.");

            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on the headless platform.");

            public void OpenUriAction(Uri uri) => Console.Error.WriteLine($"[Headless] open {uri}");

            public void QuitApplication() => Screen?.Close();

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                var loop = Loop;
                Task.Delay(interval).ContinueWith(_ => loop.Post(__ =>
                {
                    if (callback())
                        StartTimer(interval, callback);
                }, null));
            }
        }

        private sealed class PhoneInfo : Xamarin.Forms.Internals.DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(360, 640);

            public override double ScalingFactor => 3;
        }

        private sealed class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        // With the system ticker off, FadeTo/TranslateTo jump to their end values at once.
        private sealed class NoAnimationTicker : Ticker
        {
            public override bool SystemEnabled => false;

            protected override void EnableTimer()
            {
            }

            protected override void DisableTimer()
            {
            }
        }
    }

    // The UI thread's loop. Work posted to it waits in a queue until Pump runs it; async void
    // methods started on it are counted, so Pump knows the app still has work coming back.
    internal sealed class UiLoop : SynchronizationContext
    {
        private readonly Queue<(SendOrPostCallback, object)> _queue = new Queue<(SendOrPostCallback, object)>();
        private int _operations;

        public List<Exception> Crashes { get; } = new List<Exception>();

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_queue)
            {
                _queue.Enqueue((d, state));
                Monitor.PulseAll(_queue);
            }
        }

        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref _operations);
            lock (_queue)
                Monitor.PulseAll(_queue);
        }

        public override SynchronizationContext CreateCopy() => this;

        // Runs queued work until none is left and no async method of the app is still running
        // (one waiting for the user's answer to a dialog does not count), or until the timeout.
        public void Pump(Func<bool> waitingForUser, Action afterEach)
        {
            var deadline = DateTime.UtcNow + HeadlessPlatform.Timeout;
            while (true)
            {
                (SendOrPostCallback d, object state) item = default;
                lock (_queue)
                {
                    if (_queue.Count > 0)
                        item = _queue.Dequeue();
                }
                if (item.d != null)
                {
                    try
                    {
                        item.d(item.state);
                    }
                    catch (Exception e)
                    {
                        Crashes.Add(e);
                    }
                    afterEach();
                    continue;
                }
                var busy = Volatile.Read(ref _operations) > 0 && !waitingForUser();
                var wait = busy ? deadline - DateTime.UtcNow : TimeSpan.FromMilliseconds(20);
                if (wait <= TimeSpan.Zero)
                    return;
                lock (_queue)
                {
                    if (_queue.Count == 0 && !Monitor.Wait(_queue, wait) && !busy)
                        return;
                }
            }
        }
    }
}
