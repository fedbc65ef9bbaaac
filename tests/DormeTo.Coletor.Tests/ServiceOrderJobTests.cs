/*
 * Exercises the service order pages: downloading orders picked from a list or scanned from a QR
 * code, the Internal and External tabs with their search and badges, an order's actions and the
 * background report of removed collection codes. The order actions covered are viewing
 * instruments, adding an instrument, customer details and removal. SignedIn returns a signed-in
 * session, optionally with orders already downloaded, and the caller disposes it. Current and
 * Badges read the live page tree, and Row reads one database row. Failures are simulated by
 * changing the API address, the token, the permission status or the device position, each set back
 * afterwards.
 */
using System;
using System.Linq;
using System.Threading;
using DormeTo.Coletor.CustomRenderers;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace DormeTo.Coletor.Tests
{
    /// <summary>
    /// The service order jobs (JOBS.md B1 to B8), run as a user runs them on the host.
    /// </summary>
    public class ServiceOrderJobTests
    {
        private const string Alfa = "1052 • Indústria Química Alfa Ltda";
        private const string Beta = "1053 • Usina Beta S.A.";

        /// <summary>
        /// With no orders given it only signs in; otherwise it downloads the named orders through
        /// Search in list, tapping each in turn and confirming with the check icon.
        /// </summary>
        private static AppSession SignedIn(params string[] orders)
        {
            var session = new AppSession();
            session.SignIn();
            if (orders.Length > 0)
            {
                session.Screen.Tap("DOWNLOAD SERVICE ORDER");
                session.Screen.Tap("Search in list");
                foreach (var order in orders)
                    session.Screen.Tap(order);
                session.Screen.Tap("ic_check");
            }
            return session;
        }

        /// <summary>
        /// The casts assume the main page's detail is a navigation page; the current page is
        /// whatever it shows on top.
        /// </summary>
        private static Page Current => ((NavigationPage)((MainPage)Application.Current.MainPage).Detail).CurrentPage;

        /// <summary>
        /// Joins each tab's badge text in tab order, so "1 1" means one order on each tab.
        /// </summary>
        private static string Badges => string.Join(" ", ((TabbedPage)Current).Children.Select(TabBadge.GetBadgeText));

        /// <summary>
        /// Find returns null when no row has that key, which the tests use to show nothing was
        /// stored.
        /// </summary>
        private static T Row<T>(string identifier) where T : new()
        {
            using (var conn = new Database().GetConnection())
                return conn.Find<T>(identifier);
        }

        [Fact]
        public void PickedOrdersAreStoredWithTheirPartsAndListedByPlace()
        {
            using (var session = SignedIn("1052", "1053"))
            {
                var internalTab = session.Screen.Screen();
                // Order 1052 is executed internally and 1053 externally, so each tab lists only
                // its own.
                Assert.Contains(Alfa + " | 2 instruments / 1 sample", internalTab);
                Assert.DoesNotContain(Beta, internalTab);
                var externalTab = session.Screen.Tap("External");
                Assert.Contains(Beta, externalTab);
                Assert.DoesNotContain(Alfa, externalTab);

                using (var conn = new Database().GetConnection())
                {
                    Assert.Equal("cus-alfa", conn.Get<ServiceOrder>("so-1052").CustomerIdentifier);
                    // Three customer sectors are stored with the orders, and 1052 brings its two
                    // instruments and one sample.
                    Assert.Equal(3, conn.Table<CustomerSector>().Count());
                    Assert.Equal(new[] { "AM-0001", "MAN-001", "TER-007" }, conn.Table<Instrument>().Where(i => i.ServiceOrderIdentifier == "so-1052").ToList().Select(i => i.Code).OrderBy(c => c));
                    Assert.Equal("cs-caldeiraria", conn.Get<Instrument>("ins-man001").CustomerSectorIdentifier);
                    Assert.Equal("mu-kpa", conn.Get<InstrumentBand>("ib-man001").MeasurementUnitIdentifier);
                    Assert.Equal(2, conn.Table<InstrumentBandReference>().Count(r => r.InstrumentBandIdentifier == "ib-ter007"));
                    Assert.Equal(2, conn.Table<Field>().Count(f => f.FkIdentifier == "ins-man001"));
                }
            }
        }

        [Fact]
        public void ConfirmingWantsAPickAndAServerThatAnswers()
        {
            using (var session = SignedIn())
            {
                session.Screen.Tap("DOWNLOAD SERVICE ORDER");
                session.Screen.Tap("Search in list");
                // Confirming with nothing picked reports that the selection could not be saved.
                Assert.Contains("The selection could not be saved.", session.Screen.Tap("ic_check"));
                session.Screen.Answer("OK");

                session.Screen.Tap("1052");
                var url = Settings.ApiUrl;
                // The two alerts are joined because either one may carry the not-responding
                // message.
                Settings.ApiUrl = "http://127.0.0.1:9/";
                try
                {
                    // Busy starts the list's refresh too, whose own failure is a second alert.
                    Assert.Contains("The server is not responding.", session.Screen.Tap("ic_check") + session.Screen.Answer("OK"));
                }
                finally
                {
                    Settings.ApiUrl = url;
                }
                // The failed download leaves no order row.
                Assert.Null(Row<ServiceOrder>("so-1052"));
                session.Screen.Answer("OK");

                // The server refuses the session during the download: an alert (and the refresh's
                // own), and the page stays.
                App.Token = new Token { AccessToken = "revoked" };
                // The server rejects the revoked token with a 401 shown in the alert; two OK
                // answers clear it and the refresh's alert, leaving the selection page.
                Assert.Contains("401", session.Screen.Tap("ic_check"));
                session.Screen.Answer("OK");
                Assert.StartsWith("== Select service order ==", session.Screen.Answer("OK"));
                Assert.Null(Row<ServiceOrder>("so-1052"));
            }
        }

        [Fact]
        public void SearchNarrowsTheTabByCodeOrCustomer()
        {
            using (var session = SignedIn("1052", "1053"))
            {
                // Moves 1053 onto the same execution place as 1052, so both orders are listed on
                // Internal.
                using (var conn = new Database().GetConnection())
                    conn.Execute("update service_orders set PlaceExecution=? where Identifier=?", 1, "so-1053");
                session.Screen.Tap("External");
                // Switching tabs away and back makes Internal show the updated row.
                session.Screen.Tap("Internal");

                // Search matches the customer name regardless of case as well as the order code,
                // and empty text shows every order again.
                var byCustomer = session.Screen.Type("Search", "USINA");
                Assert.Contains(Beta, byCustomer);
                Assert.DoesNotContain(Alfa, byCustomer);
                var byCode = session.Screen.Type("Search", "1052");
                Assert.Contains(Alfa, byCode);
                Assert.DoesNotContain(Beta, byCode);
                var all = session.Screen.Type("Search", "");
                Assert.Contains(Alfa, all);
                Assert.Contains(Beta, all);
            }
        }

        [Fact]
        public void ScannedOrdersAreStoredAndBothTabsRecount()
        {
            using (var session = SignedIn())
            {
                // A scan while the server is down stores nothing, and the next scan still downloads.
                session.Screen.Tap("DOWNLOAD SERVICE ORDER");
                session.Screen.Tap("Import with QR code");
                var url = Settings.ApiUrl;
                Settings.ApiUrl = "http://127.0.0.1:9/";
                // The QR text holds two order identifiers separated by "::"; with the server down
                // neither is stored.
                Assert.DoesNotContain(Alfa, session.Screen.Scan("so-1052::so-1053"));
                Settings.ApiUrl = url;

                session.Screen.Tap("DOWNLOAD SERVICE ORDER");
                session.Screen.Tap("Import with QR code");
                Assert.Contains(Alfa, session.Screen.Scan("so-1052::so-1053"));

                // After the scan, each tab's badge counts one order.
                Assert.Equal("1 1", Badges);
                using (var conn = new Database().GetConnection())
                    Assert.Equal(2, conn.Table<InstrumentBandReference>().Count());
                // Order 1053 arrives with its two instruments, and its own tab lists it.
                Assert.Equal(2, Row<ServiceOrder>("so-1053").TotalInstruments);
                Assert.Contains(Beta, session.Screen.Tap("External"));
            }
        }

        [Fact]
        public void ScanningWithoutTheCameraAsksForIt()
        {
            using (var session = SignedIn())
            {
                // Camera permission is denied for this test and set back to granted in the finally
                // block.
                Permissions.Status = PermissionStatus.Denied;
                try
                {
                    session.Screen.Tap("DOWNLOAD SERVICE ORDER");
                    Assert.Contains("Allow camera access to read QR codes.", session.Screen.Tap("Import with QR code"));
                }
                finally
                {
                    Permissions.Status = PermissionStatus.Granted;
                }
            }
        }

        [Fact]
        public void ViewInstrumentsOpensTheInstrumentsOrSamplesOfTheOrderByItsCounts()
        {
            using (var session = SignedIn("1052", "1053"))
            {
                session.Screen.Tap("1052");
                session.Screen.Tap("View instruments");
                // With both instruments and samples, the choice is answered with Instruments, and
                // only the order's instruments are listed.
                var instruments = session.Screen.Answer("Instruments");
                Assert.Contains("MAN-001", instruments);
                Assert.DoesNotContain("MAN-015", instruments);

                // With no instruments on the order, View instruments opens Samples directly
                // without asking.
                using (var conn = new Database().GetConnection())
                    conn.Execute("update service_orders set TotalInstruments=0 where Identifier=?", "so-1052");
                session.Screen.Menu();
                session.Screen.Tap("Service orders");
                session.Screen.Tap("1052");
                Assert.Contains("== Samples ==", session.Screen.Tap("View instruments"));
            }
        }

        [Fact]
        public void AnInstrumentRegisteredFromTheOrderBelongsToIt()
        {
            using (var session = SignedIn("1052"))
            {
                session.Screen.Tap("1052");
                session.Screen.Tap("Add instruments");
                session.Screen.Tap("Register new");
                // The page loads its lists in the background; the order shows when they are in.
                for (var i = 0; i < 40 && !session.Screen.Screen().Contains(Alfa); i++)
                    Thread.Sleep(50);
                // The wait above lasts at most 40 × 50 ms, about two seconds, and then goes on
                // regardless; the sector picker must offer the order's customer sectors.
                Assert.Contains("Utilidades", session.Screen.Tap("Customer sector"));
                session.Screen.Tap("Utilidades");
                session.Screen.Tap("ic_check");
                session.Screen.Tap("Instrument type");
                session.Screen.Tap("Manômetro");
                session.Screen.Tap("ic_check");
                session.Screen.Tap("Sector");
                session.Screen.Tap("Equipe de Campo");
                session.Screen.Tap("ic_check");
                session.Screen.Type("Code", "MAN-100");
                session.Screen.Type("Calibration frequency", "12");

                // The new instrument raises the order's count from 2 to 3.
                Assert.Contains(Alfa + " | 3 instruments / 1 sample", session.Screen.Tap("ic_check"));
                using (var conn = new Database().GetConnection())
                {
                    var saved = conn.Table<Instrument>().First(i => i.Code == "MAN-100");
                    Assert.Equal("so-1052", saved.ServiceOrderIdentifier);
                    Assert.Equal("cus-alfa", saved.CustomerIdentifier);
                    Assert.Equal("cs-utilidades", saved.CustomerSectorIdentifier);
                }
            }
        }

        [Fact]
        public void ClientDataHandsCallAndRouteToTheLauncher()
        {
            using (var session = SignedIn("1052"))
            {
                // Characters that need escaping in a URL are written into the customer address
                // before the popup opens.
                using (var conn = new Database().GetConnection())
                    conn.Execute("update customers set Address=? where Identifier=?", "Rua A & B, 500 #2", "cus-alfa");
                session.Screen.Tap("1052");
                var popup = session.Screen.Tap("Customer details");
                Assert.Contains("(19) 3333-1000", popup);
                Assert.Contains("Campinas, SP", popup);

                // The device position becomes the route's start and is cleared in the finally
                // block.
                CrossGeolocator.DevicePosition = new Position(-22.9, -47.06);
                try
                {
                    session.Screen.Tap("Call");
                    session.Screen.Tap("Directions");
                }
                finally
                {
                    CrossGeolocator.DevicePosition = null;
                }
                // The last two opened URIs are the call and the directions, in that order.
                var opened = Launcher.Opened.Skip(Launcher.Opened.Count - 2).Select(u => u.ToString()).ToList();
                Assert.Equal("tel:(19) 3333-1000", opened[0]);
                // The address's "&", comma and "#" appear as %26, %2C and %23, while its spaces
                // and the "+" joining city and state are kept.
                Assert.Equal("http://maps.google.com/maps?saddr=-22.9,-47.06&daddr=Rua A %26 B%2C 500 %232,+Campinas,+SP&directionsmode=transit", opened[1]);

                using (var conn = new Database().GetConnection())
                {
                    var customer = conn.Get<Customer>("cus-alfa");
                    customer.Phone = null;
                    // A null phone and a blank address, city and state count as missing.
                    customer.Address = customer.City = customer.State = " ";
                    conn.Update(customer);
                }
                // The launcher count is taken before the taps and must be unchanged afterwards,
                // proving neither action opened anything.
                var count = Launcher.Opened.Count;
                // Leaving and reopening the order makes the popup read the changed customer.
                session.Screen.Back();
                session.Screen.Tap("1052");
                session.Screen.Tap("Customer details");
                Assert.Contains("This customer has no phone number.", session.Screen.Tap("Call"));
                session.Screen.Answer("Close");
                Assert.Contains("This customer has no address.", session.Screen.Tap("Directions"));
                Assert.Equal(count, Launcher.Opened.Count);
            }
        }

        [Fact]
        public void RemovingAnOrderTakesItAndItsInstrumentsOffTheDevice()
        {
            using (var session = SignedIn("1052"))
            {
                session.Screen.Tap("1052");
                session.Screen.Tap("Remove service order");
                // Cancel keeps the order listed.
                Assert.Contains(Alfa, session.Screen.Answer("Cancel"));

                session.Screen.Tap("1052");
                session.Screen.Tap("Remove service order");
                Assert.DoesNotContain(Alfa, session.Screen.Answer("Remove"));
                // Removal marks the order finalized and its instruments removed instead of
                // deleting the rows, and the Instruments page stops listing them.
                Assert.True(Row<ServiceOrder>("so-1052").IsFinalized);
                Assert.True(Row<Instrument>("ins-man001").Removed);
                Assert.DoesNotContain("MAN-001", session.Screen.Menu() + session.Screen.Tap("Instruments"));
            }
        }

        [Fact]
        public void BuildingTheOrdersPageReportsRemovedCodesUntilTheServerTakesThem()
        {
            using (var session = SignedIn())
            {
                using (var conn = new Database().GetConnection())
                {
                    // Three collections are added: removed with a final code, removed with none,
                    // and kept with a code; only the first is expected to be reported.
                    conn.Insert(new Collection { Identifier = "removed", FinalCode = "0001/26", Removed = true });
                    conn.Insert(new Collection { Identifier = "uncoded", Removed = true });
                    conn.Insert(new Collection { Identifier = "kept", FinalCode = "0002/26" });
                }
                var url = Settings.ApiUrl;
                Settings.ApiUrl = "http://127.0.0.1:9/";
                try
                {
                    // With the server unreachable, the background send fails, so the removed
                    // collection stays unsynced.
                    OpenOrders(session);
                }
                finally
                {
                    Settings.ApiUrl = url;
                }
                Assert.False(Row<Collection>("removed").IsSynced);

                OpenOrders(session);
                // A second build with the server back marks the coded removed collection as
                // synced; the other two stay unsynced.
                Assert.True(Row<Collection>("removed").IsSynced);
                Assert.False(Row<Collection>("uncoded").IsSynced);
                Assert.False(Row<Collection>("kept").IsSynced);
            }
        }

        // Builds the Service orders page again from the menu, and lets its background send finish.
        private static void OpenOrders(AppSession session)
        {
            // Leaving for Instruments and coming back makes the Service orders page be built
            // again.
            session.Screen.Menu();
            session.Screen.Tap("Instruments");
            session.Screen.Menu();
            session.Screen.Tap("Service orders");
            // Polls up to 20 times at 100 ms, about two seconds, calling Pump each time, until the
            // removed collection is synced; it returns after the limit either way.
            for (var i = 0; i < 20 && !Row<Collection>("removed").IsSynced; i++)
            {
                Thread.Sleep(100);
                session.Screen.Pump();
            }
        }
    }
}
