using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Host;
using Headless;
using Xamarin.Essentials;

namespace DormeTo.Coletor.Tests
{
    /// <summary>
    /// The app started as the host starts it (Phone.Start), in a fresh data folder, against a
    /// stub server of its own, started from the seed on a free port of this machine with its state
    /// file in the data folder (the server keeps what the app sends, so each session starts from the seed).
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        private readonly Process _server;

        public string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "coletor-" + Guid.NewGuid());

        public HeadlessScreen Screen { get; }

        public AppSession(bool serverUp = true)
        {
            Directory.CreateDirectory(DataFolder);
            FileSystem.AppDataDirectory = DataFolder;
            Connectivity.NetworkAccess = NetworkAccess.Internet;
            var url = "http://127.0.0.1:" + FreePort() + "/";
            if (serverUp)
                _server = StartServer(url, Path.Combine(DataFolder, "server-state.json"));
            Settings.ApiUrl = url;
            Screen = Phone.Start(DataFolder);
        }

        /// <summary>
        /// Signs in with a seed user the way a user does, and waits for the download to finish.
        /// </summary>
        public string SignIn(string login = "ana@labcal", string password = "ana123")
        {
            Screen.Type("username@domain", login);
            Screen.Type("Password", password);
            return Screen.Tap("LOG IN");
        }

        public void Dispose()
        {
            _server?.Kill();
            try { Directory.Delete(DataFolder, true); } catch (IOException) { }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static Process StartServer(string url, string state)
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "DormeTo.Coletor.sln")))
                dir = dir.Parent;
            var server = Process.Start(new ProcessStartInfo("dotnet", $"stubs/Server/bin/Debug/net10.0/Server.dll --urls {url} --state \"{state}\"")
            {
                WorkingDirectory = dir.FullName,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            // Its log is read and dropped, so a full pipe never stops it.
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { if (!server.HasExited) server.Kill(); };
            using (var client = new HttpClient())
            {
                for (int i = 0; i < 100; i++)
                {
                    try
                    {
                        if (client.GetAsync(url + "api/ping").Result.IsSuccessStatusCode)
                            return server;
                    }
                    catch (AggregateException) { }
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("the stub server did not start");
        }
    }
}
