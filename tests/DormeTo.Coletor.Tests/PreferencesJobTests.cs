/*
 * Drives the signed-in app through its Preferences page, problem report, exit prompt and update
 * prompt. Each result is read as screen text from the session's Screen, and the tests also check
 * the local database, the Preferences store, the outbox folder or captured error output behind it.
 * Most tests reach the page through OpenPreferences after SignIn, while the report from the login
 * screen is sent before any sign-in. Tests that change process-wide state, such as network access,
 * the API address, the update check or an environment variable, set it back in a finally block or
 * before the next step that needs the normal value.
 */
using System;
using System.IO;
using System.Linq;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Helpers;
using Xamarin.Essentials;
using Xunit;

namespace DormeTo.Coletor.Tests
{
    /// <summary>
    /// Jobs H1-H4 (preferences) and I1-I3 (report, leave, update prompt), run the way a
    /// user runs them on the host.
    /// </summary>
    public class PreferencesJobTests
    {
        /// <summary>
        /// Opens the side menu and taps the gear icon; the returned string is the Preferences
        /// screen as text, so callers can assert on it directly.
        /// </summary>
        private static string OpenPreferences(AppSession session)
        {
            session.Screen.Menu();
            return session.Screen.Tap("ic_settings");
        }

        private static bool FrontCamera()
        {
            // Reads the stored flag from the seeded signed-in user's row, so it shows what has
            // been saved rather than what the switch displays.
            using (var conn = new Database().GetConnection())
            {
                return conn.ExecuteScalar<bool>("select FrontCamera from users where Login = ?", "ana");
            }
        }

        private static string Stderr(Action action)
        {
            // Keeps the current error writer so it can be put back even when the action throws; an
            // exception then propagates and no text is returned.
            var previous = Console.Error;
            var log = new StringWriter();
            Console.SetError(log);
            try
            {
                action();
            }
            finally
            {
                Console.SetError(previous);
            }
            // Only what the action wrote to Console.Error while the writer was swapped in is
            // returned; anything written before or after is not captured.
            return log.ToString();
        }

        // H1
        [Fact]
        public void TheGearOpensPreferencesWithTheUserAndTheLastSync()
        {
            using (var session = new AppSession())
            {
                session.SignIn();
                var screen = OpenPreferences(session);

                Assert.Contains("== Preferences ==", screen);
                Assert.Contains("Ana [ana]", screen);
                Assert.Contains("LabCal Campinas", screen);
                Assert.Contains("Use front camera: off", screen);
                // LastSync must have a value after sign-in; with none, Value throws
                // InvalidOperationException and the test fails here rather than at the assertion.
                Assert.Contains("Last sync: " + App.Configuration.LastSync.Value.ToString("MM/dd/yyyy HH:mm"), screen);
                Assert.Contains("[Edit]", screen);
            }
        }

        // H2 and H3: the full download runs again and keeps the camera the user chose.
        [Fact]
        public void DownloadFetchesEverythingAgainAndKeepsTheFrontCamera()
        {
            using (var session = new AppSession())
            {
                session.SignIn();
                OpenPreferences(session);
                // Turns the front camera on, so the later check shows the full download leaves
                // that choice as it was.
                session.Screen.Tap("CameraSwitch");
                using (var conn = new Database().GetConnection())
                {
                    // With the standards table emptied, a count of 4 afterwards can only come from
                    // the download fetching them again.
                    conn.Execute("delete from standards");
                }

                // Tapping Download asks first; nothing is fetched until the question is answered
                // with Download.
                Assert.Contains("Download all data from the server now?", session.Screen.Tap("Download"));
                Assert.Contains("== Service orders ==", session.Screen.Answer("Download"));
                using (var conn = new Database().GetConnection())
                {
                    Assert.Equal(4, conn.ExecuteScalar<int>("select count(*) from standards"));
                }
                Assert.True(FrontCamera());
            }
        }

        // H2 offline: the page's own messages, and no download.
        [Fact]
        public void DownloadOfflineShowsWhichSideIsDown()
        {
            using (var session = new AppSession())
            {
                session.SignIn();
                OpenPreferences(session);

                // With no network the page refuses before contacting the server; access is set
                // back to Internet before the next step needs it.
                Connectivity.NetworkAccess = NetworkAccess.None;
                Assert.Contains("No internet connection", session.Screen.Tap("Download"));
                session.Screen.Answer("OK");
                Connectivity.NetworkAccess = NetworkAccess.Internet;
                var api = Settings.ApiUrl;
                // A loopback port the test expects no server on makes the request fail with the
                // not-responding message; the finally block restores the real address even if the
                // assertion fails.
                Settings.ApiUrl = "http://127.0.0.1:1/";
                try
                {
                    Assert.Contains("The server is not responding", session.Screen.Tap("Download"));
                }
                finally
                {
                    Settings.ApiUrl = api;
                }
                Assert.Contains("== Preferences ==", session.Screen.Answer("OK"));

                // The server stops after the question: the error alert, then the login screen.
                session.Screen.Tap("Download");
                // The address is changed between the question and its answer, so it is the
                // download itself that fails.
                Settings.ApiUrl = "http://127.0.0.1:1/";
                Assert.Contains("Something went wrong.", session.Screen.Answer("Download"));
                // The real address is restored before OK, so the login screen that follows works
                // normally.
                Settings.ApiUrl = api;
                Assert.Contains("[LOG IN]", session.Screen.Answer("OK"));
            }
        }

        // H3
        [Fact]
        public void TheFrontCameraIsStoredOnLeavingAndTheQrScannerUsesIt()
        {
            using (var session = new AppSession())
            {
                session.SignIn();
                OpenPreferences(session);
                // The switch shows on at once, yet the database still holds off; the flag is
                // written only when the page is left with Back.
                Assert.Contains("Use front camera: on", session.Screen.Tap("CameraSwitch"));
                Assert.False(FrontCamera());

                session.Screen.Back();
                Assert.True(FrontCamera());
                session.Screen.Tap("DOWNLOAD SERVICE ORDER");
                // The scanner opened from the order download page reports which camera it uses,
                // proving it reads the stored flag.
                Assert.Contains("Scanner (front camera)", session.Screen.Tap("Import with QR code"));

                session.Screen.Back();
                OpenPreferences(session);
                // Tapping the label toggles the setting just as tapping the switch does.
                Assert.Contains("Use front camera: off", session.Screen.Tap("Use front camera"));
                session.Screen.Back();
                Assert.False(FrontCamera());
            }
        }

        // H4: saved values and standards come back on the page and start a new collection.
        [Fact]
        public void SavedAmbientConditionsStartANewCollection()
        {
            using (var session = new AppSession())
            {
                session.SignIn();
                // An order is downloaded first, which gives the page standards to pick for
                // temperature.
                session.Screen.Tap("DOWNLOAD SERVICE ORDER");
                session.Screen.Tap("Search in list");
                session.Screen.Tap("1052");
                session.Screen.Tap("ic_check");
                OpenPreferences(session);
                session.Screen.Tap("Edit");
                session.Screen.Type("TemperatureInitial", "20.5");
                session.Screen.Tap("TemperatureStandard");
                session.Screen.Tap("Faixa única");
                // The first check closes the standard picker; the second saves and, as asserted,
                // returns to Preferences.
                session.Screen.Tap("ic_check");
                Assert.Contains("== Preferences ==", session.Screen.Tap("ic_check"));

                Assert.Contains("Select standard: TP-002 • Termômetro digital", session.Screen.Tap("Edit"));
                // The chosen standard is kept in Preferences by its identifier, not by the code
                // shown on the page.
                Assert.Equal("sb-tp002", Preferences.Get("TemperatureStandardIdentifier", null));
                session.Screen.Menu();
                session.Screen.Tap("Instruments");
                session.Screen.Tap("MAN-001");
                session.Screen.Tap("New collection");
                // A new collection's ambient tab is pre-filled from the saved value and standard.
                var ambient = session.Screen.Tap("Ambiente");
                Assert.Contains("20.5", ambient);
                Assert.Contains("Select standard: TP-002 • Termômetro digital", ambient);
            }
        }

        // H4: a decimal comma is read as a point; text that is no number is reported, not stored.
        [Fact]
        public void AmbientValuesTakeACommaAndReportText()
        {
            using (var session = new AppSession())
            {
                session.SignIn();
                OpenPreferences(session);
                session.Screen.Tap("Edit");
                // The value is typed with a decimal comma and is stored below with a point.
                session.Screen.Type("MiddleHumidity", "55,5");
                // Only the invalid entry is wrapped, so the captured log holds the FormatException
                // reported for it; that field is then stored as "0".
                var log = Stderr(() => session.Screen.Type("HumidityInitial", "abc"));
                session.Screen.Tap("ic_check");

                Assert.Contains("[AppCenter] error: FormatException", log);
                Assert.Equal("55.5", Preferences.Get("MiddleHumidity", null));
                Assert.Equal("0", Preferences.Get("HumidityInitial", null));
            }
        }

        // H4 Reset: nothing to clear asks nothing; saved settings are cleared once confirmed.
        [Fact]
        public void ResetClearsSavedAmbientConditionsAfterConfirming()
        {
            using (var session = new AppSession())
            {
                session.SignIn();
                OpenPreferences(session);
                session.Screen.Tap("Edit");
                // With nothing saved yet, restore has nothing to clear and shows no confirmation
                // alert.
                Assert.DoesNotContain("alert:", session.Screen.Tap("restore"));
                session.Screen.Type("PressureVariation", "0.2");
                session.Screen.Tap("PressureStandard");
                session.Screen.Tap("Faixa 1");
                // The first check closes the pressure standard picker and the second saves the
                // page.
                session.Screen.Tap("ic_check");
                session.Screen.Tap("ic_check");
                session.Screen.Tap("Edit");

                Assert.Contains("Clear the global ambient condition settings?", session.Screen.Tap("restore"));
                // Answering Yes clears the saved pressure value and standard, so both keys read
                // back as the null default and the standard code no longer shows.
                var screen = session.Screen.Answer("Yes");
                Assert.DoesNotContain("PD-001", screen);
                Assert.Null(Preferences.Get("PressureVariation", null));
                Assert.Null(Preferences.Get("PressureStandardIdentifier", null));
            }
        }

        // I1 from the login screen: the report and the database go to the outbox, then login again.
        [Fact]
        public void AReportFromTheLoginScreenGoesToTheOutbox()
        {
            using (var session = new AppSession())
            {
                session.Screen.Tap("Report a problem");
                session.Screen.Type("Message", "The app froze");
                // The report is sent from the login screen without signing in, and the app comes
                // back to that screen.
                Assert.Contains("Log in ==", session.Screen.Tap("Send"));

                // Single throws unless the outbox holds exactly one report folder; that folder
                // carries the message text and a copy of the database file.
                var report = Directory.GetDirectories(Path.Combine(session.DataFolder, "outbox")).Single();
                Assert.Equal("The app froze", File.ReadAllText(Path.Combine(report, "report.txt")));
                Assert.True(File.Exists(Path.Combine(report, "database.db3")));
            }
        }

        // I1 from preferences: back to preferences after sending.
        [Fact]
        public void AReportFromPreferencesReturnsToPreferences()
        {
            using (var session = new AppSession())
            {
                session.SignIn();
                OpenPreferences(session);
                // On Preferences, the first Send opens the report page; the second Send submits
                // the message.
                session.Screen.Tap("Send");
                session.Screen.Type("Message", "Old data");

                Assert.Contains("== Preferences ==", session.Screen.Tap("Send"));
                var report = Directory.GetDirectories(Path.Combine(session.DataFolder, "outbox")).Single();
                Assert.Equal("Old data", File.ReadAllText(Path.Combine(report, "report.txt")));
            }
        }

        // I2
        [Fact]
        public void BackOnAMenuPageClosesTheAppOnlyOnceConfirmed()
        {
            using (var session = new AppSession())
            {
                session.SignIn();
                // Back on a menu page asks before closing; Cancel leaves the app open, and Close
                // closes it.
                Assert.Contains("Close the app?", session.Screen.Back());
                session.Screen.Answer("Cancel");
                Assert.False(session.Screen.Closed);

                session.Screen.Back();
                session.Screen.Answer("Close");
                Assert.True(session.Screen.Closed);
            }
        }

        // I3: with a newer version in the store, Service orders prompts once; Update opens the store.
        [Fact]
        public void ANewerStoreVersionIsOfferedOnce()
        {
            // The store version comes from this environment variable; the finally block clears it
            // even if an assertion fails.
            Environment.SetEnvironmentVariable("COLETOR_STORE_VERSION", "99.0.0.0");
            try
            {
                using (var session = new AppSession())
                {
                    // Set after the session is built and before sign-in, so the version check runs
                    // when sign-in reaches Service orders.
                    App.CheckVersion = true;
                    Assert.Contains("alert: New version available", session.SignIn());

                    // Update opens the store page, which the host reports on the error output; the
                    // later visit to Service orders shows no second prompt.
                    Assert.Contains("open the store page of version 99.0.0.0", Stderr(() => session.Screen.Answer("Update")));
                    session.Screen.Menu();
                    Assert.DoesNotContain("alert:", session.Screen.Tap("Service orders"));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("COLETOR_STORE_VERSION", null);
            }
        }
    }
}
