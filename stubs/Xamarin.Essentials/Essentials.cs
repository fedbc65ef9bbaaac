/*
 * Stand-in for Xamarin.Essentials 1.8.1, whose build for this machine throws on every call (the
 * phone implements it): the members the app calls, with the signatures of the real package, so
 * that the app, compiled against the real package, runs on this assembly instead.
 * Everything lives in the data folder, FileSystem.AppDataDirectory: COLETOR_DATA, else
 * ./.coletor-data, unless the host or a test sets another. Preferences are kept in preferences.xml
 * there, the cache in cache/, and each composed e-mail goes to outbox/<time>/ (message.txt and
 * copies of its attachments). Connectivity.NetworkAccess is a switch, Internet until the host or a
 * test sets it otherwise. Launcher.OpenAsync records the address in Launcher.Opened.
 * Permissions answer with Permissions.Status, Granted unless the host or a test sets it otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        private static string _appDataDirectory;

        public static string AppDataDirectory
        {
            get
            {
                var path = _appDataDirectory ?? Environment.GetEnvironmentVariable("COLETOR_DATA");
                return Directory.CreateDirectory(string.IsNullOrEmpty(path) ? ".coletor-data" : path).FullName;
            }
            set { _appDataDirectory = value; }
        }

        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(AppDataDirectory, "cache")).FullName;
    }

    public static class Preferences
    {
        private static readonly object _lock = new object();

        private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.xml");

        public static string Get(string key, string defaultValue) => Read(key) ?? defaultValue;

        public static bool Get(string key, bool defaultValue)
        {
            var value = Read(key);
            return value == null ? defaultValue : bool.Parse(value);
        }

        public static void Set(string key, string value) => Write(key, value);

        public static void Set(string key, bool value) => Write(key, value.ToString());

        public static void Remove(string key) => Write(key, null);

        private static XElement Load()
        {
            return File.Exists(FilePath) ? XElement.Load(FilePath) : new XElement("preferences");
        }

        private static string Read(string key)
        {
            lock (_lock)
                return (string)Load().Elements("entry").FirstOrDefault(e => (string)e.Attribute("key") == key)?.Attribute("value");
        }

        // A null value removes the key, as the real Set does.
        private static void Write(string key, string value)
        {
            lock (_lock)
            {
                var root = Load();
                root.Elements("entry").Where(e => (string)e.Attribute("key") == key).Remove();
                if (value != null)
                    root.Add(new XElement("entry", new XAttribute("key", key), new XAttribute("value", value)));
                root.Save(FilePath);
            }
        }
    }

    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Disabled = 2,
        Granted = 3,
        Restricted = 4
    }

    public static class Permissions
    {
        public static PermissionStatus Status { get; set; } = PermissionStatus.Granted;

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() => Task.FromResult(Status);

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() => Task.FromResult(Status);

        public abstract class BasePermission
        {
        }

        public class Camera : BasePermission
        {
        }

        public class StorageWrite : BasePermission
        {
        }
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }

    public static class DeviceInfo
    {
        public static string VersionString => Environment.OSVersion.Version.ToString();

        public static string Manufacturer => ReadDmi("sys_vendor") ?? RuntimeInformation.OSDescription;

        public static string Model => ReadDmi("product_name") ?? Environment.MachineName;

        private static string ReadDmi(string name)
        {
            try
            {
                var value = File.ReadAllText(Path.Combine("/sys/class/dmi/id", name)).Trim();
                return value.Length == 0 ? null : value;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public static class VersionTracking
    {
        // The installed app is the program that runs it (the host; the test runner under tests).
        public static string CurrentVersion => (Assembly.GetEntryAssembly() ?? typeof(VersionTracking).Assembly).GetName().Version.ToString();
    }

    public static class Launcher
    {
        public static List<Uri> Opened { get; } = new List<Uri>();

        public static Task OpenAsync(Uri uri)
        {
            lock (Opened)
                Opened.Add(uri);
            Console.Error.WriteLine($"[Launcher] open {uri}");
            return Task.CompletedTask;
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; } = new List<string>();

        public List<EmailAttachment> Attachments { get; set; } = new List<EmailAttachment>();
    }

    public class EmailAttachment
    {
        public EmailAttachment(string fullPath, string contentType)
        {
            FullPath = fullPath;
            ContentType = contentType;
        }

        public string FullPath { get; }

        public string ContentType { get; set; }
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            var folder = Path.Combine(FileSystem.AppDataDirectory, "outbox", DateTime.Now.ToString("yyyyMMdd-HHmmss-fffffff"));
            Directory.CreateDirectory(folder);
            var attachments = message.Attachments ?? new List<EmailAttachment>();
            File.WriteAllText(Path.Combine(folder, "message.txt"),
                $"To: {string.Join(", ", message.To ?? new List<string>())}\nSubject: {message.Subject}\n" +
                string.Concat(attachments.Select(a => $"Attachment: {Path.GetFileName(a.FullPath)} ({a.ContentType})\n")) +
                $"\n{message.Body}");
            foreach (var attachment in attachments)
                File.Copy(attachment.FullPath, Path.Combine(folder, Path.GetFileName(attachment.FullPath)), true);
            Console.Error.WriteLine($"[Email] to {string.Join(", ", message.To ?? new List<string>())}: {folder}");
            return Task.CompletedTask;
        }
    }
}
