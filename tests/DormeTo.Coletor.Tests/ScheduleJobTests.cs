/*
 * Checks the weekly schedule page: visit cards, paging to weeks past the window downloaded at
 * sign-in, reloading, and a visit's detail page with its Download data action. OpenSchedule signs
 * in, applies optional SQL to the downloaded visits and only then opens the page, so the page is
 * built from the altered data. ToLaterWeek pages forward with the right chevron. Failures are
 * simulated by pointing the API address at a loopback port or by replacing the token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DormeTo.Coletor.Controls;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using Xamarin.Forms;
using Xunit;

namespace DormeTo.Coletor.Tests
{
    /// <summary>
    /// The schedule jobs (G1 to G4). The seed's visits lie 0, 1, 8, 10 and 30 days ahead; sign-in
    /// downloads those up to 21 days ahead. Visit 101 (today) is of order so-1052 with no standards,
    /// 105 (30 days ahead) of so-1053 and std-tp002, with no description nor vehicle.
    /// </summary>
    public class ScheduleJobTests
    {
        private const string Today = "Coleta de amostras - Alfa";
        private const string Later = "Recalibração anual - Usina Beta";

        /// <summary>
        /// Sign-in comes first because it downloads the visits; the SQL runs after that, and the
        /// page is opened last.
        /// </summary>
        private static string OpenSchedule(AppSession session, string sql = null)
        {
            session.SignIn();
            Execute(sql);
            session.Screen.Menu();
            return session.Screen.Tap("Scheduled services");
        }

        // Next week until the week of the day `days` ahead (the visit 30 days ahead), past the window of sign-in.
        private static string ToLaterWeek(AppSession session, int days = 30)
        {
            var screen = "";
            // DayOfWeek numbers Sunday as 0, so this counts the Sunday-started week boundaries
            // between today and the target day; on a Wednesday (3) with 30 days, 33 / 7 gives 4
            // taps, and with 0 days it gives none.
            for (var week = ((int)DateTime.Today.DayOfWeek + days) / 7; week > 0; week--)
                screen = session.Screen.Tap("ic_chevron_right");
            return screen;
        }

        private static void Execute(string sql)
        {
            // A null query does nothing, so callers without SQL pass straight through.
            if (sql == null)
                return;
            using (var conn = new Database().GetConnection())
                conn.Execute(sql);
        }

        private static int Count(string sql)
        {
            using (var conn = new Database().GetConnection())
                return conn.ExecuteScalar<int>(sql);
        }

        /// <summary>
        /// Walks the logical tree depth-first, yielding each element before its children; the
        /// enumeration is lazy, so it runs only when iterated inside Invoke.
        /// </summary>
        private static IEnumerable<Element> Descendants(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (var inner in Descendants(child))
                    yield return inner;
            }
        }

        [Fact]
        public void TheWeekShowsACardPerVisitWithItsCustomerTimeAndPriorityColour()
        {
            using (var session = new AppSession())
            {
                var screen = OpenSchedule(session);

                Assert.Contains($"[{Today}]\n[Coletar a amostra do poço 2 e retirar os manômetros da caldeiraria]\n[Indústria Química Alfa Ltda]\n[13:00 - 16:00]", screen);
                session.Screen.Invoke(() =>
                {
                    // The current page is reached through the flyout's detail navigation page; the
                    // casts throw if the main page has another shape.
                    var page = ((NavigationPage)((FlyoutPage)Application.Current.MainPage).Detail).CurrentPage;
                    var card = Descendants(page).OfType<ScheduleCard>().First(c => c.Schedule.Name == Today);
                    // The priority box of today's card must carry the expected colour.
                    Assert.Equal(Color.FromHex("#DFD931"), card.FindByName<BoxView>("bxPriority").Color);
                });
            }
        }

        [Fact]
        public void WeeksPastTheDownloadedWindowAreFetchedAndStored()
        {
            using (var session = new AppSession())
            {
                OpenSchedule(session);

                // The week of the day 22 days ahead is the first past the window: from its start on.
                ToLaterWeek(session, 22);

                // Visit 105 lies 30 days ahead, always a later week than the week of day 22, yet
                // it is stored with its standard after this paging.
                Assert.Equal(1, Count("select count(*) from schedules where Id=105 and StandardsIdentifiers='std-tp002'"));
            }
        }

        [Fact]
        public void AVisitTheServerDroppedIsNotShown()
        {
            using (var session = new AppSession())
                Assert.DoesNotContain(Today, OpenSchedule(session, "update schedules set Removed=1 where Id=101"));
        }

        [Fact]
        public void ReloadFetchesTheVisitsAgain()
        {
            using (var session = new AppSession())
            {
                // Deleting every downloaded visit before the page opens leaves today's card off;
                // reload then fetches it again.
                Assert.DoesNotContain(Today, OpenSchedule(session, "delete from schedules"));

                Assert.Contains(Today, session.Screen.Tap("ic_reload"));
            }
        }

        [Fact]
        public void ReloadWithTheServerDownWarnsAndKeepsTheWeek()
        {
            using (var session = new AppSession())
            {
                OpenSchedule(session);
                var url = Settings.ApiUrl;
                Settings.ApiUrl = "http://127.0.0.1:1/";
                var screen = session.Screen.Tap("ic_reload");
                // The address is restored right after the failing tap; once the alert is closed,
                // the week still shows today's card.
                Settings.ApiUrl = url;

                Assert.Contains("alert: Attention", screen);
                Assert.Contains(Today, session.Screen.Answer("Close"));

                // A session the server refuses: weeks past the window on either side still turn,
                // and a reload warns.
                App.Token = new Token { AccessToken = "revoked" };
                // Two weeks back and then (weekday + 44) / 7 weeks forward lands on the week of
                // the visit 30 days ahead, both outside the window; the paging taps are not
                // asserted, only the reload's error is.
                session.Screen.Tap("ic_chevron_left");
                session.Screen.Tap("ic_chevron_left");
                ToLaterWeek(session, 44);
                Assert.Contains("Something went wrong.", session.Screen.Tap("ic_reload"));
            }
        }

        [Fact]
        public void AVisitsDetailsAndDownloadItsOrders()
        {
            using (var session = new AppSession())
            {
                // Standards are emptied so the counts after Download data show what that action
                // fetched.
                OpenSchedule(session, "delete from standards");

                var screen = session.Screen.Tap(Today);
                Assert.Contains("Vehicle\nFiorino ABC-1D23", screen);
                Assert.Contains("Contact\nCarla Mendes\n(19) 99999-1000 / (19) 3333-1010", screen);
                Assert.Contains("Customer\nIndústria Química Alfa Ltda\n(19) 3333-1000\nRua das Indústrias, 500\nCampinas, SP", screen);

                session.Screen.Tap("Download data");
                Assert.Equal(1, Count("select count(*) from service_orders where Identifier='so-1052' and TotalInstruments=2"));
                // Visit 101 lists no standards, so none are stored, though its order is.
                Assert.Equal(0, Count("select count(*) from standards"));
            }
        }

        [Fact]
        public void AVisitWithoutDescriptionOrVehicleHidesThemAndDownloadsItsStandards()
        {
            using (var session = new AppSession())
            {
                OpenSchedule(session, "delete from standards");
                // The default of 30 days reaches the week of visit 105.
                ToLaterWeek(session);

                var screen = session.Screen.Tap(Later);
                Assert.DoesNotContain("Vehicle", screen);
                // Without a description, the title is followed directly by Start.
                Assert.Contains($"== {Later} ==\n{Later}\nStart", screen);

                session.Screen.Tap("Download data");
                Assert.Equal(1, Count("select count(*) from service_orders where Identifier='so-1053'"));
                // The visit's standard is stored and not marked removed.
                Assert.Equal(1, Count("select count(*) from standards where Identifier='std-tp002' and Removed=0"));
            }
        }

        [Fact]
        public void DownloadingAVisitsDataWithTheServerDownWarnsAndStoresNothing()
        {
            using (var session = new AppSession())
            {
                OpenSchedule(session);
                session.Screen.Tap(Today);
                var url = Settings.ApiUrl;
                // The address points at a loopback port during this tap only.
                Settings.ApiUrl = "http://127.0.0.1:1/";
                var screen = session.Screen.Tap("Download data");
                Settings.ApiUrl = url;

                Assert.Contains("alert: Attention", screen);
                // Sign-in stores visits but no orders, so zero shows the failed download kept
                // nothing.
                Assert.Equal(0, Count("select count(*) from service_orders"));
            }
        }
    }
}
