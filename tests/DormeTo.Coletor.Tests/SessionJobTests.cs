using System;
using System.IO;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Host;
using DormeTo.Coletor.Model;
using Headless;
using Xunit;

namespace DormeTo.Coletor.Tests
{
    /// <summary>
    /// Issue 11: start, sign-in and session (JOBS.md A1 to A7), on the headless screen.
    /// </summary>
    public class SessionJobTests
    {
        // A1: a start with an active user opens Service orders, the menu holding only what the unit has.
        [Fact]
        public void AStartWithAnActiveUserOpensServiceOrdersWithTheUnitsMenuItems()
        {
            using (var session = new AppSession())
            {
                session.SignIn();
                using (var conn = new Database().GetConnection())
                    conn.Execute("update units set HasAssay=0");

                var screen = Restart(session);

                Assert.StartsWith("== Service orders ==", screen.Screen());
                var menu = screen.Menu();
                Assert.Contains("Técnico de calibração", menu);
                Assert.Contains("Instruments", menu);
                Assert.DoesNotContain("Samples", menu);
            }
        }

        // A2: a login with no @domain and a wrong password each end in the LoginProblem alert.
        [Fact]
        public void ALoginWithoutDomainOrAWrongPasswordEndsInTheLoginProblemAlert()
        {
            using (var session = new AppSession())
            {
                Assert.Contains("Could not log in.", session.SignIn("ana", "ana123"));
                Assert.DoesNotContain("(disabled)", session.Screen.Answer("OK"));

                Assert.Contains("Could not log in.", session.SignIn("ana@labcal", "wrong"));
                Assert.DoesNotContain("(disabled)", session.Screen.Answer("OK"));
                Assert.Null(User.GetCurrentUser(new Database().GetConnection()));
            }
        }

        // A2: signing in again without the download keeps the stored role, so the next start opens the menu.
        [Fact]
        public void SigningInAgainWithoutTheDownloadKeepsTheUserForTheNextStart()
        {
            using (var session = new AppSession())
            {
                session.SignIn();
                LogOut(session.Screen);

                Assert.Contains("Download it again?", session.SignIn());
                Assert.StartsWith("== Service orders ==", session.Screen.Answer("No"));

                var screen = Restart(session);
                Assert.StartsWith("== Service orders ==", screen.Screen());
                Assert.Contains("Técnico de calibração", screen.Menu());
            }
        }

        // A2 offline: a user who signed in before gets in with the password stored on the device;
        // a server that stops during the resync question ends in the LoginProblem alert.
        [Fact]
        public void OfflineAUserWhoSignedInBeforeGetsInWithTheStoredPassword()
        {
            using (var session = new AppSession())
            {
                session.SignIn();
                LogOut(session.Screen);
                Assert.Contains("Download it again?", session.SignIn());
                Settings.ApiUrl = "http://127.0.0.1:1/";
                Assert.Contains("Could not log in.", session.Screen.Answer("No"));
                Assert.DoesNotContain("(disabled)", session.Screen.Answer("OK"));

                Assert.Contains("Could not log in.", session.SignIn("ana@labcal", "wrong"));
                session.Screen.Answer("OK");
                Assert.StartsWith("== Service orders ==", session.SignIn());

                Assert.Contains("LabCal Campinas", session.Screen.Menu());
            }
        }

        // A3: QR LOGIN, the camera, then a code of three parts signs in; any other code is refused.
        [Fact]
        public void AQrCodeWithDomainLoginAndPasswordSignsIn()
        {
            using (var session = new AppSession())
            {
                session.Screen.Tap("LOG IN WITH QR CODE");
                session.Screen.Answer("Rear camera");
                Assert.Contains("The QR code is not valid.", session.Screen.Scan("labcal::ana"));
                session.Screen.Answer("OK");

                session.Screen.Tap("LOG IN WITH QR CODE");
                session.Screen.Answer("Front camera");

                Assert.StartsWith("== Service orders ==", session.Screen.Scan("labcal::ana::ana123"));
                Assert.Contains("Ana [ana]", session.Screen.Menu());
            }
        }

        // A4: accepting the resync downloads everything again: every list stays, LastSync moves on.
        [Fact]
        public void AcceptingTheResyncDownloadsEveryListAgain()
        {
            using (var session = new AppSession())
            {
                session.SignIn();
                var firstSync = new Database().GetConfiguration().LastSync;
                LogOut(session.Screen);

                session.SignIn();
                Assert.StartsWith("== Service orders ==", session.Screen.Answer("Yes"));

                using (var conn = new Database().GetConnection())
                {
                    Assert.True(conn.Table<Configuration>().First().LastSync > firstSync);
                    Assert.Equal("#FFE8A3", conn.Table<Unit>().First().ColorSMC);
                    foreach (var (table, count) in new[] { ("sectors", 3), ("users", 2), ("schedules", 4), ("instrument_types", 5), ("instrument_types_parameters", 5), ("measurement_units", 4), ("suppliers", 2), ("calibration_types", 2), ("e_procedures_revisions", 2), ("standards", 4) })
                        Assert.Equal((table, count), (table, conn.ExecuteScalar<int>($"select count(*) from {table} where Removed=0")));
                }
            }
        }

        // A5: with a blank stored token, the next server call signs in again and stores the new token.
        [Fact]
        public void ABlankStoredTokenIsRenewedBeforeTheNextServerCall()
        {
            using (var session = new AppSession())
            {
                session.SignIn();
                using (var conn = new Database().GetConnection())
                    conn.Execute("update Token set AccessToken=''");
                var screen = Restart(session);

                screen.Tap("DOWNLOAD SERVICE ORDER");
                Assert.Contains("1052", screen.Tap("Search in list"));

                using (var conn = new Database().GetConnection())
                {
                    var tokenId = conn.ExecuteScalar<int>("select TokenId from users where Identifier='usr-ana'");
                    Assert.False(string.IsNullOrWhiteSpace(conn.Get<Token>(tokenId).AccessToken));
                }
            }
        }

        // A6: Change user, confirmed, goes back to the login screen, and so does the next start.
        [Fact]
        public void ChangeUserSignsOutForGood()
        {
            using (var session = new AppSession())
            {
                session.SignIn();

                Assert.Contains("[LOG IN]", LogOut(session.Screen));

                Assert.Null(User.GetCurrentUser(new Database().GetConnection()));
                Assert.Contains("[LOG IN]", Restart(session).Screen());
            }
        }

        // A7: tapping the logo on the login screen restores import/database.db3.
        [Fact]
        public void TappingTheLogoRestoresTheImportedBackup()
        {
            using (var session = new AppSession())
            {
                session.SignIn();
                var import = Directory.CreateDirectory(Path.Combine(session.DataFolder, "import")).FullName;
                File.Copy(Path.Combine(session.DataFolder, "database.db3"), Path.Combine(import, "database.db3"));
                LogOut(session.Screen);

                session.Screen.Tap("logo");

                Assert.StartsWith("== Service orders ==", Restart(session).Screen());
            }
        }

        private static string LogOut(HeadlessScreen screen)
        {
            screen.Menu();
            screen.Tap("Change user");
            return screen.Answer("Yes");
        }

        // The app started again on the same data folder, as the host does.
        private static HeadlessScreen Restart(AppSession session) => Phone.Start(session.DataFolder);
    }
}
