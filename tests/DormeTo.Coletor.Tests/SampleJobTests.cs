/*
 * Runs the sample pages as a user would: the Samples list with its order and sector pickers, an
 * order's samples, a scanned sample and adding or editing a sample. Results are read as screen
 * text, with Rows picking the list lines out of it, and saved data is checked in the local
 * database. Most tests open the page through InstrumentJobTests.Open; one signs in and goes
 * through the menu itself.
 */
using System.Linq;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Model;
using Xunit;

namespace DormeTo.Coletor.Tests
{
    /// <summary>
    /// The sample jobs (D1, D2) as a user runs them on the headless phone.
    /// </summary>
    public class SampleJobTests
    {
        /// <summary>
        /// Keeps only lines starting with "- ", which is how list rows appear in the screen text,
        /// so headers, pickers and messages are dropped.
        /// </summary>
        static string[] Rows(string screen) => screen.Split('\n').Where(l => l.StartsWith("- ")).ToArray();

        [Fact]
        public void D1_TheSamplesPageListsTheUnitsSamplesAndItsPickersFilterThem()
        {
            using (var session = new AppSession())
            {
                var list = InstrumentJobTests.Open(session, "Samples");
                var rows = Rows(list);
                // The seed has two samples, one on each order, listed in code order.
                Assert.Equal(2, rows.Length);
                Assert.StartsWith("- AM-0001 • Amostra de água | 1052 | Indústria Química Alfa Ltda | Expiration date: ", rows[0]);
                Assert.StartsWith("- AM-0002 • Amostra de água | 1053 | Usina Beta S.A. | Expiration date: ", rows[1]);

                // Picking order 1053 leaves just its sample; picking a sector with no samples
                // shows the empty-list message.
                Assert.StartsWith("- AM-0002", Rows(session.Screen.Pick("PicOs", "1053")).Single());
                Assert.Contains("No samples loaded.", session.Screen.Pick("PicSectors", "Laboratório de Pressão"));
            }
        }

        [Fact]
        public void D1_AnOrdersSamplesOpenOnThatOrder()
        {
            using (var session = new AppSession())
            {
                InstrumentJobTests.Open(session, "Service orders");
                var screen = session.Screen;
                screen.Tap("External");
                screen.Tap("1053");
                screen.Tap("View instruments");
                // With both instruments and samples on the order, View instruments asks which to
                // open; Samples opens with that order already picked.
                var samples = screen.Answer("Samples");

                Assert.Contains("PicOs: 1053 • Usina Beta S.A.", samples);
                Assert.StartsWith("- AM-0002", Rows(samples).Single());
            }
        }

        [Fact]
        public void D1_AScannedSampleIsImportedAndACollectedSampleStaysListedWithItsCount()
        {
            using (var session = new AppSession())
            {
                session.SignIn();
                var screen = session.Screen;
                screen.Menu();
                screen.Tap("Samples");
                screen.Tap("ic_qrcode");
                // Scanning the sample's identifier narrows the list to that one sample.
                Assert.StartsWith("- AM-0001", Rows(screen.Scan("ins-am0001")).Single());

                Assert.Contains("[AM-0001 • Amostra de água]", screen.Tap("ic_table_edit"));
                var list = screen.Tap("ic_check");
                // After its collection is saved, the row shows the count 1 before the order code.
                Assert.StartsWith("- AM-0001 • Amostra de água | 1 | 1052", Rows(list).Single());
            }
        }

        [Fact]
        public void D2_ANewSampleIsStoredCountedOnItsOrderAndListed()
        {
            using (var session = new AppSession())
            {
                InstrumentJobTests.Open(session, "Samples");
                var screen = session.Screen;
                screen.Pick("PicOs", "1052");
                screen.Pick("PicSectors", "Equipe de Campo");
                screen.Tap("Add sample");
                screen.Type("Code", "AM-0100");
                screen.Type("Collection place", "Poço 3");
                // Saving without the required additional field switches to the Additional fields
                // tab, which the asterisks mark as current, and reports the field.
                var required = screen.Tap("ic_check.png");
                Assert.Contains("tabs: [General] *Additional fields*", required);
                Assert.Contains("This field is required.", required);

                screen.Type("Volume coletado (mL)", "500");
                Assert.Contains("- AM-0100 • Amostra de água | 1052", screen.Tap("ic_check.png"));
                using (var conn = new Database().GetConnection())
                {
                    var sample = conn.Table<Instrument>().Single(i => i.Code == "AM-0100");
                    Assert.True(sample.IsSample && sample.IsChanged);
                    // The new sample takes the picked order, that order's customer, the picked
                    // sector and the typed collection place.
                    Assert.Equal(("so-1052", "cus-alfa", "sec-cam", "Poço 3"), (sample.ServiceOrderIdentifier, sample.CustomerIdentifier, sample.CurrentSectorIdentifier, sample.CollectPlaceName));
                    Assert.Equal(500m, conn.Table<Field>().Single(f => f.FkIdentifier == sample.Identifier).ValueNumeric);
                    // The order had one sample in the seed, so the new one raises its TotalSamples
                    // to 2.
                    Assert.Equal(2, conn.Get<ServiceOrder>("so-1052").TotalSamples);
                }
            }
        }

        [Fact]
        public void D2_ASampleAddedWithNoOrderOrSectorPickedOpensBlank()
        {
            using (var session = new AppSession())
            {
                InstrumentJobTests.Open(session, "Samples");
                // No order is picked when the page opens.
                Assert.Contains("PicOs: None selected", session.Screen.Screen());
                // With no open order of the unit left, saving asks for one.
                using (var conn = new Database().GetConnection())
                    conn.Execute("update service_orders set Removed=1");
                // Every order is now marked removed, and Add sample opens with an empty Code
                // field.
                Assert.Contains("Code: \n", session.Screen.Tap("Add sample"));
                session.Screen.Type("Code", "AM-0200");
                // With no order left to attach the sample to, saving asks for one.
                Assert.Contains("Select a service order first.", session.Screen.Tap("ic_check.png"));
            }
        }

        [Fact]
        public void D2_EditingASampleShowsItsValuesAndAnEmptyCodeSendsBackToTheGeneralTab()
        {
            using (var session = new AppSession())
            {
                InstrumentJobTests.Open(session, "Samples");
                var screen = session.Screen;
                var page = screen.Tap("ic_pencil");
                Assert.Contains("Collection place: Poço artesiano 2", page);
                Assert.Contains("Collection time: 09:30", page);

                // The code is cleared on the General tab, and the Additional fields tab is opened
                // before saving.
                screen.Type("Code", "");
                screen.Tap("Additional fields");
                var empty = screen.Tap("ic_check.png");
                Assert.Contains("The code cannot be empty.", empty);
                // The empty-code error sends the page back to the General tab.
                Assert.Contains("tabs: *General* [Additional fields]", empty);
                screen.Answer("OK");

                // With the code restored and the place changed, the save goes through, as the
                // database then shows.
                screen.Type("Code", "AM-0001");
                screen.Type("Collection place", "Poço 9");
                screen.Tap("ic_check.png");
                using (var conn = new Database().GetConnection())
                    Assert.Equal("Poço 9", conn.Get<Instrument>("ins-am0001").CollectPlaceName);
            }
        }
    }
}
