/*
 * Stand-in for Microsoft.AppCenter (with .Analytics and .Crashes), which no registry serves: the
 * reporting service is not rebuilt. AppCenter.Start, Analytics.TrackEvent and Crashes.TrackError
 * write one line each to the console log.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            Console.Error.WriteLine($"[AppCenter] start: {string.Join(", ", services.Select(s => s.Name))}");
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            var text = properties == null ? "" : " " + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"));
            Console.Error.WriteLine($"[AppCenter] event: {name}{text}");
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        public static void TrackError(Exception exception)
        {
            Console.Error.WriteLine($"[AppCenter] error: {exception.GetType().Name}: {exception.Message}");
        }
    }
}
