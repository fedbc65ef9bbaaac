/*
 * Drives the instrument screens end to end through AppSession. Each test taps and types by visible
 * labels, then checks both the screen text the calls return and the rows left in the database.
 * Most tests start from Open, which signs in and downloads orders 1052 and 1053, so they share the
 * same synced data. Edit, Choose and Settle wrap tap sequences that recur. The asserts search the
 * screen text or split it on newlines, and instrument rows begin with "- ". Some tests change rows
 * directly through Database between screen steps and expect the next screen to show the change.
 */
using System.Linq;
using System.Threading;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Model;
using Xunit;

namespace DormeTo.Coletor.Tests
{
    /// <summary>
    /// The instrument jobs (C1 to C9) as a user runs them on the headless phone.
    /// </summary>
    public class InstrumentJobTests
    {
        // Signs in, downloads the orders 1052 and 1053 and opens the menu's `page`.
        internal static string Open(AppSession session, string page = "Instruments")
        {
            // Sign-in comes first because the download and the menu both follow from the signed-in
            // screen.
            session.SignIn();
            var screen = session.Screen;
            screen.Tap("DOWNLOAD SERVICE ORDER");
            screen.Tap("Search in list");
            screen.Tap("1052");
            screen.Tap("1053");
            // Both orders are ticked before the single check mark, so they are downloaded
            // together.
            screen.Tap("ic_check");
            screen.Menu();
            return screen.Tap(page);
        }

        // The instrument page loads its look-ups on a worker thread: a user looks at the page first.
        static string Settle(AppSession session)
        {
            // The 300 ms pause lets the worker-thread load finish before the screen text is read.
            // Without it, pickers could still be empty.
            Thread.Sleep(300);
            return session.Screen.Screen();
        }

        static string Edit(AppSession session, string code)
        {
            // Tapping an instrument row opens its actions, and "Edit instrument" opens the form.
            session.Screen.Tap(code);
            session.Screen.Tap("Edit instrument");
            return Settle(session);
        }

        // A picker pushed as SelectItemPage: the row, then its check mark.
        static void Choose(AppSession session, string field, string item)
        {
            session.Screen.Tap(field);
            session.Screen.Tap(item);
            session.Screen.Tap("ic_check");
        }

        static Instrument Stored(string code)
        {
            // First throws when no instrument has the code, so a missing save fails the test at
            // this call.
            using (var conn = new Database().GetConnection())
                return conn.Table<Instrument>().First(i => i.Code == code);
        }

        [Fact]
        public void C1_TheListShowsTheUnitsInstrumentsTheSearchNarrowsThemAndUnsentCollectionsAreCounted()
        {
            using (var session = new AppSession())
            {
                var list = Open(session);
                // The row is expected to read code • type | order • customer | band summary |
                // collection count, with one band spelled out in full.
                Assert.Contains("- MAN-001 • Manômetro | 1052 • Indústria Química Alfa Ltda | Faixa única: 0kPa to 1000kPa Accuracy of 10kPa | No collections yet", list);
                // An instrument with more than one band shows only the count of its bands.
                Assert.Contains("- THG-002 • Termo-higrômetro | 1053 • Usina Beta S.A. | 2 Bands", list);

                // Both rows are expected for the lower-case "ter", although their codes are upper
                // case and THG-002's code lacks "ter". The search therefore ignores case and
                // reaches past the code.
                var found = session.Screen.Type("Search", "ter");
                Assert.Contains("TER-007", found);
                Assert.Contains("THG-002", found);
                Assert.DoesNotContain("MAN-0", found);

                // An unsent collection is inserted straight into the database. It is not visible
                // until the list is drawn again.
                using (var conn = new Database().GetConnection())
                    conn.Insert(new Collection { Identifier = "c1", Code = "1", InstrumentIdentifier = "ins-ter007" });
                // Clearing the search redraws the list. Single also requires that TER-007 appears
                // on exactly one line.
                var row = session.Screen.Tap("close_circle").Split('\n').Single(l => l.Contains("TER-007"));
                Assert.EndsWith("| 1 collection not synced", row);
            }
        }

        [Fact]
        public void C2_TheFilterNarrowsByOrderSectorAndStateAndClearingShowsAllAgain()
        {
            using (var session = new AppSession())
            {
                Open(session);
                var screen = session.Screen;
                screen.Tap("FILTER");
                // The three picks narrow by order, sector and state at once. "All" keeps the state
                // from hiding any instrument.
                screen.Pick("Service orders", "1052");
                screen.Pick("Sectors", "Laboratório de Temperatura");
                screen.Pick("Show", "All");
                var filtered = screen.Tap("ic_check");
                Assert.Contains("Laboratório de Temperatura", filtered);
                // Exactly one instrument row may survive the combined filter, and it must be
                // TER-007.
                Assert.StartsWith("- TER-007", filtered.Split('\n').Single(l => l.StartsWith("- ")));

                // An order filtered on and then finished falls back to none.
                using (var conn = new Database().GetConnection())
                    conn.Execute("update service_orders set IsFinalized=1 where Identifier=?", "so-1052");
                // Once 1052 is finalized, reopening the filter drops it from the selection.
                Assert.Contains("Service orders: None selected", screen.Tap("FILTER"));
                screen.Tap("ic_check");
                screen.Tap("FILTER");
                screen.Tap("Clear filter");
                var all = screen.Tap("ic_check");
                // With the filter cleared, the four instruments of the downloaded orders are
                // listed again.
                Assert.Equal(4, all.Split('\n').Count(l => l.StartsWith("- ")));
            }
        }

        [Fact]
        public void C3_ANewInstrumentIsStoredAsChangedAndListed()
        {
            using (var session = new AppSession())
            {
                Open(session);
                var screen = session.Screen;
                screen.Tap("Add instrument");
                screen.Tap("Register new");
                // The new-instrument form loads its pickers in the background, so it is settled
                // before typing.
                Settle(session);
                screen.Type("Code", "NEW-100");
                Choose(session, "Instrument type", "Manômetro");
                // Model and manufacturer are chosen by a single tap, without the check mark that
                // Choose adds.
                screen.Tap("Instrument model");
                screen.Tap("MA-100");
                screen.Tap("Manufacturer");
                screen.Tap("Wika");
                Choose(session, "Sector", "Pressão");
                // A customer sector picked under order 1053 is expected to vanish once the order
                // switches to 1052, whose customer differs.
                Choose(session, "Service order", "1053");
                Choose(session, "Customer sector", "Estação de tratamento de água");
                screen.Tap("Service order");
                screen.Tap("1052");
                // The check mark here closes the order picker. The returned form must no longer
                // show the old customer sector.
                Assert.DoesNotContain("Estação de tratamento de água", screen.Tap("ic_check"));
                Choose(session, "Customer sector", "Utilidades");
                screen.Type("Calibration frequency", "12");
                var list = screen.Tap("ic_check");

                Assert.Contains("- NEW-100 • Manômetro | 1052 • Indústria Química Alfa Ltda", list);
                var stored = Stored("NEW-100");
                Assert.True(stored.IsChanged);
                // The customer cus-alfa is never picked. It is expected to come from order 1052.
                Assert.Equal(("it-man", "im-ma100", "sup-wika", "sec-pre", "cs-utilidades", "cus-alfa", 12), (stored.InstrumentTypeIdentifier, stored.InstrumentModelIdentifier, stored.SupplierIdentifier, stored.CurrentSectorIdentifier, stored.CustomerSectorIdentifier, stored.CustomerIdentifier, stored.CalibrationFrequencyMonths));
                using (var conn = new Database().GetConnection())
                    Assert.Equal(3, conn.Get<ServiceOrder>("so-1052").TotalInstruments);
            }
        }

        [Fact]
        public void C3_SaveRefusesAnEmptyCodeACodeTheCustomerHasAndNoSector()
        {
            using (var session = new AppSession())
            {
                Open(session);
                var screen = session.Screen;
                screen.Tap("Add instrument");
                screen.Tap("Register new");
                Settle(session);
                // Saving an untouched form stops first on the empty code. The dialog must be
                // dismissed before the next step.
                Assert.Contains("The code cannot be empty.", screen.Tap("ic_check"));
                screen.Answer("OK");

                // "man-001" differs from the customer's MAN-001 only in case, and it is still
                // refused, so the check ignores case.
                screen.Type("Code", "man-001");
                Choose(session, "Service order", "1052");
                Assert.Contains("The code is not valid.", screen.Tap("ic_check"));
                screen.Answer("OK");

                // A fresh code with order 1052 but no sector fails on the sector check, the last
                // of the three.
                screen.Type("Code", "MAN-900");
                Assert.Contains("Select the instrument's sector.", screen.Tap("ic_check"));
                screen.Answer("OK");
                // After each refusal the form stays open with what was typed.
                Assert.Contains("== Instrument data ==", screen.Screen());
                using (var conn = new Database().GetConnection())
                    Assert.Equal(0, conn.Table<Instrument>().Count(i => i.Code == "MAN-900" || i.Code == "man-001"));
            }
        }

        [Fact]
        public void C4_EditingShowsTheSavedValuesAndStoresTheChange()
        {
            using (var session = new AppSession())
            {
                Open(session);
                var page = Edit(session, "MAN-001");
                Assert.Contains("Serial number: W123456", page);
                // The sector and supplier lines are expected to carry the saved names when the
                // form opens.
                Assert.Contains("None selected: Caldeiraria", page);
                Assert.Contains("None selected: Wika do Brasil", page);

                session.Screen.Type("Serial number", "W999");
                session.Screen.Tap("ic_check");

                var stored = Stored("MAN-001");
                Assert.Equal("W999", stored.SerialNumber);
                // Saving an edit marks the instrument as changed, as well as storing the new
                // value.
                Assert.True(stored.IsChanged);
            }
        }

        [Fact]
        public void C5_BandsAreAddedEditedReorderedAndRemovedOnSave()
        {
            using (var session = new AppSession())
            {
                Open(session);
                Edit(session, "MAN-001");
                var screen = session.Screen;
                screen.Tap("Bands");
                // The first new band gets a name, a maximum of 2000 and the kilopascal unit. The
                // two check marks that follow close the unit picker and then the band form.
                screen.Tap("ADD BAND");
                screen.Type("Name", "Faixa alta");
                screen.Type("Maximum value", "2000");
                screen.Tap("Measurement unit");
                screen.Tap("Quilopascal");
                screen.Tap("ic_check");
                screen.Tap("ic_check");
                // The second band has no maximum and uses Bar, so a search for "kPa" will hide it.
                screen.Tap("ADD BAND");
                screen.Type("Name", "Faixa B");
                screen.Tap("Measurement unit");
                screen.Tap("Bar");
                screen.Tap("ic_check");
                screen.Tap("ic_check");
                // The search keeps only the kPa bands, so the drag happens in a filtered list.
                screen.Type("SrcBands", "kPa");
                // Dropping Faixa alta on Faixa única moves it above that band.
                var dragged = screen.Drag("Faixa alta", "Faixa única");
                Assert.True(dragged.IndexOf("Faixa alta") < dragged.IndexOf("Faixa única"));
                // The band the search hid is still there.
                Assert.Contains("Faixa B", screen.Type("SrcBands", ""));

                screen.Tap("Faixa B");
                screen.Tap("Remove band");
                // The "Remove" answer confirms the dialog, and the band leaves the list at once.
                Assert.DoesNotContain("Faixa B", screen.Answer("Remove"));
                screen.Tap("Faixa única");
                screen.Tap("Edit band");
                screen.Type("Name", "Faixa baixa");
                screen.Tap("ic_check");
                // The first check mark closes the band form and the second saves the instrument.
                // The band changes are only stored then.
                screen.Tap("ic_check");

                using (var conn = new Database().GetConnection())
                {
                    // The rows are ordered by RowIndex with removed bands left out. The expected
                    // order therefore shows that the drag was written to RowIndex.
                    var bands = conn.Table<InstrumentBand>().Where(b => b.InstrumentIdentifier == "ins-man001" && !b.Removed).OrderBy(b => b.RowIndex).ToList();
                    Assert.Equal(new[] { "Faixa alta", "Faixa baixa" }, bands.Select(b => b.Name));
                    Assert.Equal(2000m, bands[0].MaxValue);
                }
            }
        }

        [Fact]
        public void C5_RemovingTheOnlyBandClearsItFromTheListAndTheSaveFlagsIt()
        {
            using (var session = new AppSession())
            {
                Open(session);
                Edit(session, "MAN-015");
                var screen = session.Screen;
                screen.Tap("Bands");
                screen.Tap("Faixa única");
                screen.Tap("Remove band");
                // The confirmation takes the only band off the screen straight away.
                Assert.DoesNotContain("Faixa única", screen.Answer("Remove"));
                screen.Tap("ic_check");

                using (var conn = new Database().GetConnection())
                    Assert.True(conn.Get<InstrumentBand>("ib-man015").Removed);
            }
        }

        [Fact]
        public void C6_TheTypesAdditionalFieldsAreShownAndSavedWithTheInstrument()
        {
            using (var session = new AppSession())
            {
                Open(session);
                Edit(session, "MAN-001");
                var screen = session.Screen;
                var fields = screen.Tap("Additional fields");
                Assert.Contains("TAG: PI-101", fields);
                // A pick-list field lists its options after "pick:", with "None selected" first.
                Assert.Contains("Classe de exatidão: 1,0 (pick: None selected | 0,25 | 0,5 | 1,0 | 1,6)", fields);
                screen.Type("TAG", "PI-777");
                screen.Pick("Classe de exatidão", "1,6");
                screen.Type("Data da última calibração", "2026-01-10");
                screen.Tap("ic_check");

                using (var conn = new Database().GetConnection())
                {
                    var saved = conn.Table<Field>().Where(f => f.FkIdentifier == "ins-man001").ToList();
                    // Each kind of field value goes to its own column: text to ValueText, a picked
                    // option to ValueItem and a date to ValueDate.
                    Assert.Equal("PI-777", saved.Single(f => f.AditionalFieldIdentifier == "af-tag").ValueText);
                    Assert.Equal("1,6", saved.Single(f => f.AditionalFieldIdentifier == "af-classe").ValueItem);
                    // The typed "2026-01-10" must be parsed into a DateTime for ValueDate.
                    Assert.Equal(new System.DateTime(2026, 1, 10), saved.Single(f => f.AditionalFieldIdentifier == "af-ultima").ValueDate);
                }
            }
        }

        [Fact]
        public void C6_ARequiredAngleIsAskedForAndItsDegreesAndMinutesAreSaved()
        {
            using (var session = new AppSession())
            {
                Open(session);
                Edit(session, "THG-002");
                var screen = session.Screen;
                screen.Tap("Additional fields");
                // The General tab is opened before saving, and the required empty angle still
                // blocks the save.
                screen.Tap("General");
                Assert.Contains("This field is required.", screen.Tap("ic_check"));

                screen.Type("Ângulo de instalação", "-");
                // A lone "-" and then "1.5" are both expected to leave the degrees at 0.
                Assert.Contains("Ângulo de instalação: 0\n", screen.Type("Ângulo de instalação", "1.5"));
                screen.Type("Ângulo de instalação", "12");
                // The "°" box takes the minutes: 12 degrees and 30 minutes are stored as 12 +
                // 30/60 = 12.5.
                screen.Type("°", "30");
                // A valid angle lets the save return to the instrument list.
                Assert.Contains("== Instruments ==", screen.Tap("ic_check"));
                using (var conn = new Database().GetConnection())
                {
                    Assert.Equal(12.5m, conn.Table<Field>().First(f => f.FkIdentifier == "ins-thg002" && f.AditionalFieldIdentifier == "af-angulo").ValueAngle);
                    // 12.99999 degrees is 12° plus 0.99999 * 60 = 59.9994 minutes. This is
                    // expected to round to 60 minutes.
                    conn.Execute("update fields set ValueAngle=12.99999 where FkIdentifier=? and AditionalFieldIdentifier=?", "ins-thg002", "af-angulo");
                }
                Edit(session, "THG-002");
                // The rounded 60 minutes carry into the degrees, so the form shows 13, then 0 in
                // both the "°" and "'" boxes.
                Assert.Contains("Ângulo de instalação: 13\n°: 0\n': 0", screen.Tap("Additional fields"));
            }
        }

        [Fact]
        public void C6_ATypeChangeDropsTheFieldsTheNewTypeDoesNotHave()
        {
            using (var session = new AppSession())
            {
                Open(session);
                Edit(session, "MAN-001");
                var screen = session.Screen;
                screen.Tap("Additional fields");
                screen.Tap("General");
                // The type changes on General while the fields of the old type are still loaded.
                Choose(session, "Instrument type", "Termômetro digital");
                screen.Tap("Additional fields");
                screen.Tap("ic_check");

                using (var conn = new Database().GetConnection())
                    Assert.Equal(new[] { "af-tag", "af-ultima" }, conn.Table<Field>().Where(f => f.FkIdentifier == "ins-man001").ToList().Select(f => f.AditionalFieldIdentifier).OrderBy(i => i));
            }
        }

        [Fact]
        public void C7_InstrumentsChosenFromTheServersListAreImportedIntoTheChosenOrderAndSector()
        {
            using (var session = new AppSession())
            {
                Open(session);
                var screen = session.Screen;
                screen.Tap("Add instrument");
                screen.Tap("Search in list");
                // Downloading with nothing ticked is refused with a message.
                Assert.Contains("The selection could not be saved.", screen.Tap("Download instruments"));
                screen.Answer("OK");
                screen.Tap("FILTER");
                Choose(session, "Customer", "Beta");
                Choose(session, "Instrument types", "Manômetro");
                // Customer Beta together with the Manômetro type leaves MAN-015 in the server
                // list.
                Assert.Contains("MAN-015", screen.Tap("ic_check"));
                screen.Tap("FILTER");
                Choose(session, "Customer", "Alfa");
                Choose(session, "Instrument types", "Termômetro");
                // Clearing the filter also resets the type pick to "None selected".
                Assert.Contains("Instrument types: None selected", screen.Tap("Clear filter"));
                Choose(session, "Instrument types", "Manômetro");
                var found = screen.Tap("ic_check");
                Assert.Contains("- MAN-002 • Manômetro | Faixa única: 0kPa to 600kPa Accuracy of 10kPa", found);
                // After the clear, only Manômetro is picked again. The list must hold MAN-002 and
                // not TER-007.
                Assert.DoesNotContain("TER-007", found);

                screen.Tap("MAN-002");
                screen.Tap("Download instruments");
                // An order alone is not enough, because the download also needs a target sector.
                Assert.Contains("Select the target sector.", screen.Tap("Download"));
                screen.Answer("OK");
                Choose(session, "Service order", "1052");
                Choose(session, "Target sector", "Temperatura");
                var list = screen.Tap("Download");

                Assert.Contains("- MAN-002 • Manômetro | 1052 • Indústria Química Alfa Ltda", list);
                var stored = Stored("MAN-002");
                // The imported instrument takes the chosen order and sector, not values from the
                // server.
                Assert.Equal(("so-1052", "sec-tem"), (stored.ServiceOrderIdentifier, stored.CurrentSectorIdentifier));
            }
        }

        [Fact]
        public void C7_AnOrderPickedOverTheOrdersOwnSurvivesTheSectorPickAndAFailedDownloadCanBeRetried()
        {
            using (var session = new AppSession())
            {
                // The test starts from the Service orders page, so the add flow comes from order
                // 1052's own screen.
                Open(session, "Service orders");
                // Order 1099 is added locally for the same customer and unit as 1052, so it is a
                // valid pick in the same flow.
                using (var conn = new Database().GetConnection())
                    conn.Insert(new ServiceOrder { Identifier = "so-1099", Code = "1099", CustomerIdentifier = "cus-alfa", UnitId = conn.Get<ServiceOrder>("so-1052").UnitId });
                var screen = session.Screen;
                screen.Tap("1052");
                screen.Tap("Add instruments");
                screen.Tap("Search in list");
                screen.Tap("MAN-002");
                screen.Tap("Download instruments");
                Choose(session, "Service order", "1099");
                Choose(session, "Target sector", "Temperatura");
                // Picking the sector must not reset the order back to 1052, the order the flow
                // came from.
                Assert.Contains("Service order: 1099", screen.Screen());

                var token = App.Token.AccessToken;
                // A revoked token makes the download fail. The confirm page must stay open with
                // its picks.
                App.Token.AccessToken = "revoked";
                Assert.Contains("== Confirm download ==", screen.Tap("Download"));
                App.Token.AccessToken = token;
                // With the token back, the same Download tap succeeds and returns to the orders
                // page.
                Assert.Contains("== Service orders ==", screen.Tap("Download"));
            }
        }

        [Fact]
        public void C8_AScannedCodeImportsItsInstruments()
        {
            using (var session = new AppSession())
            {
                // The app signs in without downloading any order. The scan alone must bring in the
                // instruments and their order.
                session.SignIn();
                var screen = session.Screen;
                screen.Menu();
                screen.Tap("Instruments");
                screen.Tap("Add instrument");
                screen.Tap("Import with QR code");
                // The scanned text carries two instrument identifiers joined by "::", and both
                // must be imported.
                var list = screen.Scan("ins-man015::ins-thg002");

                Assert.Contains("- MAN-015 • Manômetro | 1053 • Usina Beta S.A.", list);
                Assert.Contains("- THG-002 • Termo-higrômetro | 1053 • Usina Beta S.A. | 2 Bands", list);
            }
        }

        [Fact]
        public void C9_ASupplierAndAModelRegisteredFromThePickersAreStoredWithTheInstrument()
        {
            using (var session = new AppSession())
            {
                Open(session);
                Edit(session, "TER-007");
                var screen = session.Screen;
                screen.Tap("Manufacturer");
                screen.Tap("New");
                screen.Type("Name", "INSTRUTEMP");
                // A manufacturer whose name already exists is refused. The dialog is dismissed
                // before retrying.
                Assert.Contains("This manufacturer already exists.", screen.Tap("ic_check"));
                screen.Answer("OK");
                screen.Type("Name", "Salcas");
                // The new supplier is saved from the picker, and then chosen by tapping
                // "Manufacturer" again.
                screen.Tap("ic_check");
                screen.Tap("Manufacturer");
                screen.Tap("Salcas");
                screen.Tap("Instrument model");
                screen.Tap("New");
                screen.Type("Name", "TX-9");
                screen.Tap("ic_check");
                screen.Tap("Instrument model");
                screen.Tap("TX-9");
                screen.Tap("ic_check");

                using (var conn = new Database().GetConnection())
                {
                    // Single requires exactly one changed supplier named Salcas.
                    var supplier = conn.Table<Supplier>().Single(s => s.Name == "Salcas" && s.IsChanged).Identifier;
                    // Single requires exactly one changed model named TX-9, tied to TER-007's type
                    // it-ter.
                    var model = conn.Table<InstrumentModel>().Single(m => m.Name == "TX-9" && m.IsChanged && m.InstrumentTypeIdentifier == "it-ter").Identifier;
                    Assert.Equal((supplier, model), (Stored("TER-007").SupplierIdentifier, Stored("TER-007").InstrumentModelIdentifier));
                    // Flagging the type as removed sets up the check that follows.
                    conn.Execute("update instrument_types set Removed=1 where Identifier=?", "it-ter");
                }
                // A model for an instrument whose type is gone wants a type picked first.
                Edit(session, "TER-007");
                screen.Tap("Instrument model");
                screen.Tap("New");
                screen.Type("Name", "TX-10");
                // The model is refused until another type is picked.
                Assert.Contains("Select the instrument type.", screen.Tap("ic_check"));
            }
        }
    }
}
