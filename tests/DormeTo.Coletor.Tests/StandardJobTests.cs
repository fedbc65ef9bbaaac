/*
 * Tests the standards screens on the headless phone: the list and its search, downloading from the
 * server list or from a scanned QR code, hiding selected standards and recovering hidden ones,
 * plus a direct check of the bands StandardBand.GetBands returns. Most tests run in an AppSession
 * and open the screen through OpenStandards, which can change the app database with SQL before the
 * screen opens. They then drive taps, typed text and alert answers, and check both the rendered
 * screen text and row counts read through Scalar. The Forget SQL lets the download tests start
 * from an empty list.
 */
using System.Linq;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using Xunit;

namespace DormeTo.Coletor.Tests
{
    /// <summary>
    /// The standards jobs (E1 to E5), signed in as ana@labcal, whose sign-in downloads PD-001,
    /// TP-002 and TH-003.
    /// </summary>
    public class StandardJobTests
    {
        /// <summary>
        /// Signs in first, because the sign-in download fills the standards table; the optional SQL
        /// runs after that download and before the Standards screen opens, so the list shows the
        /// changed rows. Returns the screen text after tapping Standards.
        /// </summary>
        private static string OpenStandards(AppSession session, string sql = null)
        {
            session.SignIn();
            if (sql != null)
            {
                using (var conn = new Database().GetConnection())
                    conn.Execute(sql);
            }
            session.Screen.Menu();
            return session.Screen.Tap("Standards");
        }

        /// <summary>
        /// Opens and disposes a new connection for each call; it is also used for a delete whose
        /// scalar result is ignored.
        /// </summary>
        private static T Scalar<T>(string sql, params object[] args)
        {
            using (var conn = new Database().GetConnection())
                return conn.ExecuteScalar<T>(sql, args);
        }

        /// <summary>
        /// Deletes every stored standard, hidden ones included, so a following count of standards
        /// starts at zero.
        /// </summary>
        private const string Forget = "delete from standards";

        [Fact]
        public void BandsWithoutATypeComeFromTheUnitOnly()
        {
            // No session here: the tables are filled by hand in a bare test database.
            using (new TestDatabase())
            using (var conn = new Database().GetConnection())
            {
                // Each unit gets one standard, one band of that standard and a link from the
                // standard to an instrument type.
                foreach (var unit in new[] { 1, 2 })
                {
                    conn.Insert(new Standard { Identifier = "s" + unit, UnitId = unit, Code = "S" + unit });
                    conn.Insert(new StandardBand { Identifier = "b" + unit, StandardIdentifier = "s" + unit });
                    conn.Insert(new InstrumentTypeStandard { InstrumentTypeIdentifier = "t" + unit, StandardIdentifier = "s" + unit });
                }

                // With null for the type, only b1 from unit 1's standard is expected; b2 of unit 2
                // is left out even though both standards are linked to a type.
                Assert.Equal(new[] { "b1" }, StandardBand.GetBands(conn, 1, null).Select(b => b.Identifier));
            }
        }

        [Fact]
        public void TheListShowsTheStandardsAndSearchMatchesCodeOrType()
        {
            using (var session = new AppSession())
            {
                var screen = OpenStandards(session);
                Assert.Contains("- PD-001 • Manômetro | 2 Bands", screen);
                Assert.Contains("- TP-002 • Termômetro digital | Faixa única: -50 a 200°C /0.01°C", screen);

                // Lowercase "tp" still finds TP-002, so the search is expected to ignore case.
                screen = session.Screen.Type("Search", "tp");
                Assert.Contains("TP-002", screen);
                Assert.DoesNotContain("PD-001", screen);

                // "HIGR" does not appear in the code TH-003, so this match depends on the type
                // text.
                screen = session.Screen.Type("Search", "HIGR");
                Assert.Contains("TH-003", screen);
                Assert.DoesNotContain("TP-002", screen);

                // A search of a single space is expected to show the full list again.
                Assert.Contains("PD-001", session.Screen.Type("Search", " "));
            }
        }

        [Fact]
        public void StandardsChosenFromTheServerListAreStoredWithTheirBandsAndListed()
        {
            using (var session = new AppSession())
            {
                // After Forget, TP-002 is gone from the list, while the server list loaded by
                // Search in list still offers TH-003.
                Assert.DoesNotContain("TP-002", OpenStandards(session, Forget));
                session.Screen.Tap("Download standards");
                Assert.Contains("TH-003", session.Screen.Tap("Search in list"));
                session.Screen.Type("Search", "TP");
                session.Screen.Tap("TP-002");

                // Confirming stores only the tapped TP-002; the asserts then expect a single
                // it-man row and the band saved with measurement mu-c.
                var screen = session.Screen.Tap("ic_check");

                Assert.Contains("== Standards ==", screen);
                Assert.Contains("TP-002 • Termômetro digital", screen);
                Assert.DoesNotContain("TH-003", screen);
                Assert.Equal(1, Scalar<int>("select count(*) from instrument_types where Identifier = ?", "it-man"));
                Assert.Equal("mu-c", Scalar<string>("select MeasurementIdentifier from standard_bands where StandardIdentifier='std-tp002'"));
            }
        }

        [Fact]
        public void DownloadingFromTheListWarnsWithoutASelectionOrAServer()
        {
            using (var session = new AppSession())
            {
                OpenStandards(session, Forget);
                session.Screen.Tap("Download standards");
                session.Screen.Tap("Search in list");

                // Confirming with nothing selected shows the alert, and OK returns to the
                // selection screen rather than the list.
                var screen = session.Screen.Tap("ic_check");
                Assert.Contains("The selection could not be saved", screen);
                Assert.Contains("== Select standards ==", session.Screen.Answer("OK"));

                // Port 1 on loopback makes loading the server list fail, which ends in the
                // Attention alert; the URL is restored before the asserts, and no standard is
                // stored.
                session.Screen.Back();
                var url = Settings.ApiUrl;
                Settings.ApiUrl = "http://127.0.0.1:1/";
                session.Screen.Tap("Download standards");
                screen = session.Screen.Tap("Search in list");
                Settings.ApiUrl = url;
                Assert.Contains("alert: Attention", screen);
                Assert.Contains("== Standards ==", session.Screen.Answer("OK"));
                Assert.Equal(0, Scalar<int>("select count(*) from standards"));
            }
        }

        [Fact]
        public void AScannedCodeDownloadsThoseStandards()
        {
            using (var session = new AppSession())
            {
                OpenStandards(session, Forget);
                session.Screen.Tap("Download standards");
                Assert.Contains("Scanner", session.Screen.Tap("Import with QR code"));
                // The it-man type row is deleted before the scan; PD-001 is still expected with
                // its type name and 2 Bands afterwards.
                Scalar<int>("delete from instrument_types where Identifier = ?", "it-man");

                // The code lists standard identifiers joined by "::"; only those two are expected,
                // and TH-003 stays out because Forget cleared it.
                var screen = session.Screen.Scan("std-pd001::std-tp002");

                Assert.Contains("PD-001 • Manômetro | 2 Bands", screen);
                Assert.Contains("TP-002", screen);
                Assert.DoesNotContain("TH-003", screen);
            }
        }

        [Fact]
        public void SelectedStandardsAreHiddenOnlyOnceConfirmed()
        {
            using (var session = new AppSession())
            {
                OpenStandards(session);
                // The first tap selects PD-001 and the toolbar shows Hide; a second tap clears the
                // selection and brings back the dots menu; a third selects it again.
                Assert.Contains("toolbar: [Hide]", session.Screen.Tap("PD-001"));
                Assert.Contains("toolbar: [ic_dots_vertical]", session.Screen.Tap("PD-001"));
                session.Screen.Tap("PD-001");
                session.Screen.Tap("TP-002");

                session.Screen.Tap("Hide");
                // No keeps both standards listed; only Yes hides them, and they stay as rows with
                // Removed=1 instead of being deleted.
                Assert.Contains("PD-001", session.Screen.Answer("No"));
                session.Screen.Tap("Hide");
                var screen = session.Screen.Answer("Yes");

                Assert.DoesNotContain("PD-001", screen);
                Assert.DoesNotContain("TP-002", screen);
                Assert.Contains("TH-003", screen);
                Assert.Equal(2, Scalar<int>("select count(*) from standards where Removed=1"));
            }
        }

        [Fact]
        public void HiddenStandardsAreRecoveredOnceSelected()
        {
            using (var session = new AppSession())
            {
                // PD-001 and TH-003 are hidden before the screen opens; the recover screen lists
                // only hidden standards, so TP-002 is absent.
                Assert.DoesNotContain("PD-001", OpenStandards(session, "update standards set Removed=1 where Identifier in ('std-pd001', 'std-th003')"));
                session.Screen.Tap("ic_dots_vertical");
                var screen = session.Screen.Tap("Recover hidden standards");
                Assert.Contains("- TH-003", screen);
                Assert.DoesNotContain("TP-002", screen);

                // Confirming with nothing selected shows the alert; after PD-001 is selected and
                // confirmed, only it returns and TH-003 stays hidden.
                Assert.Contains("The selection could not be saved", session.Screen.Tap("ic_check"));
                session.Screen.Answer("OK");
                session.Screen.Tap("PD-001");
                session.Screen.Tap("ic_check");
                screen = session.Screen.Answer("Yes");

                Assert.Contains("== Standards ==", screen);
                Assert.Contains("PD-001", screen);
                Assert.DoesNotContain("TH-003", screen);
            }
        }
    }
}
