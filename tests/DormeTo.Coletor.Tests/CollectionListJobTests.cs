/*
 * Exercises the collections list and everything reached from it: the filter, editing, finishing,
 * continuing and removing a collection, and sending collections to the stub server, including the
 * duplicate cases. Most tests insert Collection rows straight into the database with Insert and
 * then open the Collections page, so the page must read what is stored when it opens.
 * WithCollection instead makes one through the app. Stored and StoredCollection read the results
 * afterwards, and each AppSession starts the stub server from its seed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Model;
using Headless;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace DormeTo.Coletor.Tests
{
    /// <summary>
    /// Issue 16: the collections list, its filter, and sending collections (JOBS.md F1, F2, F5-F13).
    /// Collections are started through the app (F3's path) or written as the collection page's save
    /// writes them; the server answers each posted collection with its final code "000042/yyyy".
    /// </summary>
    public class CollectionListJobTests
    {
        /// <summary>
        /// The list prints each collection's date in this month/day/year form, so the expected card
        /// lines are built with it.
        /// </summary>
        private static readonly string Today = DateTime.Today.ToString("MM/dd/yyyy");

        /// <summary>
        /// With no orders given, DefaultIfEmpty downloads only "1052"; the F12 tests pass "1053"
        /// instead.
        /// </summary>
        private static HeadlessScreen SignedIn(AppSession session, params string[] orders)
        {
            session.SignIn();
            session.Screen.Tap("DOWNLOAD SERVICE ORDER");
            session.Screen.Tap("Search in list");
            foreach (var order in orders.DefaultIfEmpty("1052"))
                session.Screen.Tap(order);
            session.Screen.Tap("ic_check");
            return session.Screen;
        }

        // Signs in and saves a finished collection of MAN-001 from the Instruments page.
        private static HeadlessScreen WithCollection(AppSession session)
        {
            var screen = SignedIn(session);
            screen.Menu();
            screen.Tap("Instruments");
            screen.Tap("MAN-001");
            screen.Tap("New collection");
            screen.Tap("ic_check");
            return screen;
        }

        /// <summary>
        /// Builds a finished collection coded with the unit's next code, and lets set adjust fields
        /// before the insert. The returned object carries the code that the tests tap to open its
        /// sheet.
        /// </summary>
        private static Collection Insert(string instrument, Action<Collection> set = null)
        {
            using (var conn = new Database().GetConnection())
            {
                var stored = conn.Get<Instrument>(instrument);
                var collection = new Collection
                {
                    Identifier = Guid.NewGuid().ToString(), Code = Collection.GetNextCode(conn.Table<Unit>().Single()), UnitId = stored.UnitId,
                    InstrumentIdentifier = instrument, ServiceOrderIdentifier = stored.ServiceOrderIdentifier,
                    PerformerIdentifier = "usr-ana", CalibrationTypeIdentifier = "ct-rbc", Date = DateTime.Now, IsFinished = true
                };
                set?.Invoke(collection);
                conn.Insert(collection);
                return collection;
            }
        }

        // An instrument registered on the device under another instrument's code.
        private static void InsertCopy(string of, string identifier, Action<Instrument> set)
        {
            // Reuses a stored instrument's row under a new identifier. IsChanged marks it as
            // changed on the device, and the serial number "LOCAL-1" identifies it on the review
            // page.
            using (var conn = new Database().GetConnection())
            {
                var copy = conn.Get<Instrument>(of);
                copy.Identifier = identifier;
                copy.SerialNumber = "LOCAL-1";
                copy.IsChanged = true;
                set(copy);
                conn.Insert(copy);
            }
        }

        private static T Stored<T>(Func<SQLite.SQLiteConnection, T> read)
        {
            using (var conn = new Database().GetConnection())
                return read(conn);
        }

        // A collection of a local copy of THG-002 (band "Faixa local", table "Temperatura") that
        // the server found to duplicate THG-002.
        private static Collection DuplicateOfThg002()
        {
            // The copy gets its own band and a table pointing at that band. The collection is
            // marked as an instrument duplicate, with THG-002 as its match.
            InsertCopy("ins-thg002", "ins-local", i => { });
            Stored(c => c.Insert(new InstrumentBand { Identifier = "ib-local", Name = "Faixa local", MinValue = 0, MaxValue = 50, Precision = 0.1m, InstrumentIdentifier = "ins-local", MeasurementUnitIdentifier = "mu-c" }));
            var collection = Insert("ins-local", c => { c.StatusValidate = EStatusColectValidate.INSTRUMENT_DUPLICATE; c.InstrumentIdentifierValidate = "ins-thg002"; });
            Stored(c => c.Insert(new CalRegTable { Identifier = "tbl-1", CollectionIdentifier = collection.Identifier, TableIdentifier = "tb-tem", Name = "Temperatura", BandIdentifier = "ib-local" }));
            return collection;
        }

        private static Collection StoredCollection(string identifier) => Stored(c => c.Get<Collection>(identifier));

        private static string CollectionsPage(HeadlessScreen screen)
        {
            screen.Menu();
            return screen.Tap("Collections");
        }

        /// <summary>
        /// Walks the logical tree depth first, each element before its children, so the pull test
        /// can find the page's RefreshView.
        /// </summary>
        private static IEnumerable<Element> All(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));

        [Fact]
        public void F1_TheListShowsUnsyncedCollectionsAsCardsTheSearchNarrowsThemAndAPullReloadsThem()
        {
            using (var session = new AppSession())
            {
                var screen = WithCollection(session);
                // Besides the finished MAN-001 collection, the list gets an unfinished TER-007
                // collection, a synced TER-007 collection, and a synced collection of a local copy
                // with no service order. The default filter shows only the two unsynced ones.
                Insert("ins-ter007", c => c.IsFinished = false);
                Insert("ins-ter007", c => { c.IsSynced = true; c.FinalCode = "000001/2000"; });
                InsertCopy("ins-man001", "ins-local", i => i.ServiceOrderIdentifier = null);
                Insert("ins-local", c => c.IsSynced = true);

                var list = CollectionsPage(screen);
                // The "Not synced only" chip is on from the start, and the unfinished card ends
                // with "Not finished".
                Assert.Contains("Not synced only\n[close_circle]\n", list);
                Assert.Contains($" | Not synced | MAN-001 • Manômetro | 1052 | • | Indústria Química Alfa Ltda | {Today}\n", list);
                Assert.Contains($" | Not synced | TER-007 • Termômetro digital | 1052 | • | Indústria Química Alfa Ltda | {Today} | Not finished\n", list);
                Assert.DoesNotContain("000001/2000", list);

                var found = screen.Type("SearchBar", "termô");
                Assert.Contains("TER-007", found);
                Assert.DoesNotContain("MAN-001", found);

                // The search is cleared first so the new card is not filtered out. Setting
                // IsRefreshing on the single RefreshView triggers the reload a pull would, and the
                // list then shows the collection inserted after the page opened.
                screen.Type("SearchBar", "");
                Insert("ins-man001", c => c.FinalCode = "000002/2000");
                var pulled = screen.Invoke(() => All(Application.Current.MainPage).OfType<RefreshView>().Single().IsRefreshing = true);
                Assert.Contains("000002/2000 | Not synced | MAN-001", pulled);
            }
        }

        [Fact]
        public void F2_TheFilterOpensOnTheCurrentFilterItsChoicesNarrowTheListAndAChipClearsOne()
        {
            using (var session = new AppSession())
            {
                var screen = WithCollection(session);
                Insert("ins-ter007", c => { c.IsSynced = true; c.FinalCode = "000001/2000"; });
                // An unfinished collection dated 40 days back is one the later status and date
                // choices leave out.
                Insert("ins-ter007", c => { c.IsFinished = false; c.Date = DateTime.Today.AddDays(-40); });
                CollectionsPage(screen);

                // The sheet opens on the list's current status. Clear filter resets the status to
                // All and drops the typed date.
                Assert.Contains("Sync status: Not synced only", screen.Tap("ic_filter"));
                Assert.Contains("[01/01/2020]", screen.Type("Collected until", "01/01/2020"));
                var cleared = screen.Tap("Clear filter");
                Assert.Contains("Sync status: All (", cleared);
                Assert.DoesNotContain("[01/01/2020]", cleared);
                // "Finished only" combined with a date seven days back keeps the synced TER-007
                // and the MAN-001 collections and hides the unfinished one.
                screen.Pick("Status", "Finished only");
                screen.Type("Collected after", DateTime.Today.AddDays(-7).ToString("MM/dd/yyyy"));
                var list = screen.Tap("ic_check");
                Assert.Contains("Finished only\n[close_circle]\nCollected after ", list);
                Assert.Contains("000001/2000 | TER-007", list);
                Assert.Contains("| MAN-001", list);
                Assert.DoesNotContain("Not finished", list);

                // The first close icon removes the status chip and the second removes the date
                // chip. With both gone, all three collections show, counted by lines opening with
                // "- " or "* ", and the sheet reads Status: All.
                Assert.DoesNotContain("Finished only", screen.Tap("close_circle"));
                var all = screen.Tap("close_circle");
                Assert.Equal(3, Regex.Matches(all, "\n[-*] ").Count);
                Assert.Contains("Not finished", all);
                Assert.Contains("Status: All", screen.Tap("Filter"));
            }
        }

        [Fact]
        public void F5_F7_EditingAFinishedCollectionFetchesItsFinalCodeOnlyWhenOnline()
        {
            using (var session = new AppSession())
            {
                var screen = SignedIn(session);
                var first = Insert("ins-man001");
                var second = Insert("ins-ter007");
                CollectionsPage(screen);
                screen.Tap(first.Code);

                // Online, Edit fetches the final code and shows it disabled as six digits, a slash
                // and four digits. Discard then leaves without saving. Offline, the second
                // collection keeps its local code.
                Assert.Matches(@"Collection code: \d{6}/\d{4} \(disabled\)", screen.Tap("Edit"));
                screen.Back();
                screen.Answer("Discard");
                Connectivity.NetworkAccess = NetworkAccess.None;
                screen.Tap(second.Code);
                Assert.Contains($"Collection code: {second.Code} (disabled)", screen.Tap("Edit"));
            }
        }

        [Fact]
        public void F6_FinishMarksTheCollectionFinished()
        {
            using (var session = new AppSession())
            {
                var screen = SignedIn(session);
                var collection = Insert("ins-man001", c => c.IsFinished = false);
                CollectionsPage(screen);
                screen.Tap(collection.Code);
                // Finish asks for confirmation; Yes drops the "Not finished" tag and stores
                // IsFinished.
                screen.Tap("Finish calibration");

                Assert.DoesNotContain("Not finished", screen.Answer("Yes"));
                Assert.True(StoredCollection(collection.Identifier).IsFinished);
            }
        }

        [Fact]
        public void F7_ContinueOpensTheCollectionPageWithTheStoredValues()
        {
            using (var session = new AppSession())
            {
                var screen = SignedIn(session);
                var collection = Insert("ins-man001", c => { c.IsFinished = false; c.Observation = "Vazamento na conexão"; });
                CollectionsPage(screen);
                screen.Tap(collection.Code);

                // Continue loads the stored row into the page, so the notes reappear and Finished
                // reads off.
                var page = screen.Tap("Continue calibration");
                Assert.Contains("Notes: Vazamento na conexão\n", page);
                Assert.Contains("Finished: off", page);
            }
        }

        [Fact]
        public void F8_RemoveSoftRemovesTheCollectionAndRecountsTheInstrument()
        {
            using (var session = new AppSession())
            {
                var screen = WithCollection(session);
                // Saving counted the collection on its instrument. Remove keeps the row with
                // Removed set, hides it from the list and brings the count back to 0.
                Assert.Equal(1, Stored(c => c.Get<Instrument>("ins-man001").Collections));
                CollectionsPage(screen);
                screen.Tap("MAN-001");
                screen.Tap("Remove");

                Assert.DoesNotContain("MAN-001", screen.Answer("Remove"));
                Assert.True(Stored(c => c.Table<Collection>().Single().Removed));
                Assert.Equal(0, Stored(c => c.Get<Instrument>("ins-man001").Collections));
            }
        }

        [Fact]
        public void F9_SyncSendsOneCollectionItGetsTheServersCodeItsLogsAreSentAndResyncKeepsTheCode()
        {
            using (var session = new AppSession())
            {
                var screen = WithCollection(session);
                var collection = Stored(c => c.Table<Collection>().Single());
                // A read log tied to the collection must be marked sent by the same sync.
                Stored(c => c.Insert(new ReadLog { Identifier = "log-1", CollectionIdentifier = collection.Identifier, NewValue = "250.4" }));
                CollectionsPage(screen);
                screen.Tap("MAN-001");

                // One sync stores the server's final code, sets IsSynced and status OK, marks the
                // log sent and drops the collection from the instrument's count. The unsynced list
                // then no longer shows it.
                Assert.Contains("All collections were synced.", screen.Tap("Sync"));
                Assert.DoesNotContain("MAN-001", screen.Answer("OK"));
                var synced = StoredCollection(collection.Identifier);
                Assert.Matches(@"^\d{6}/\d{4}$", synced.FinalCode);
                Assert.True(synced.IsSynced);
                Assert.Equal(EStatusColectValidate.OK, synced.StatusValidate);
                Assert.True(Stored(c => c.Get<ReadLog>("log-1").Sended));
                Assert.Equal(0, Stored(c => c.Get<Instrument>("ins-man001").Collections));

                // Clearing the chip shows synced collections too. Sync again asks first, and
                // resending keeps the first final code.
                screen.Tap("close_circle");
                screen.Tap("MAN-001");
                Assert.Contains("is already synced. Sync it again?", screen.Tap("Sync again"));
                screen.Answer("Sync");
                screen.Answer("OK");
                Assert.Equal(synced.FinalCode, StoredCollection(collection.Identifier).FinalCode);
            }
        }

        [Fact]
        public void F9_ADuplicateInstrumentCodeIsListedAsNotSyncedAndTheDevicesSupplierAndModelAreRenamed()
        {
            using (var session = new AppSession())
            {
                var screen = SignedIn(session);
                // A supplier and model created on the device are given to a local copy of MAN-001,
                // and the server rejects that copy's instrument code as already in use.
                Stored(c => c.Insert(new Supplier { Identifier = "sup-local", Name = "Fornecedor Local", UnitId = 1, IsChanged = true }));
                Stored(c => c.Insert(new InstrumentModel { Identifier = "im-local", Name = "Modelo Local", InstrumentTypeIdentifier = "it-man", IsChanged = true }));
                InsertCopy("ins-man001", "ins-local", i => { i.SupplierIdentifier = "sup-local"; i.InstrumentModelIdentifier = "im-local"; });
                var collection = Insert("ins-local");
                CollectionsPage(screen);
                screen.Tap(collection.Code);

                Assert.Contains($"Some collections were not synced. Instrument code already in use: Collection {collection.Code}, instrument MAN-001", screen.Tap("Sync"));
                screen.Answer("OK");
                // The collection stays unsynced. Even so, the instrument now points at a supplier
                // and model with IsChanged off, and the local identifiers no longer exist.
                Assert.False(StoredCollection(collection.Identifier).IsSynced);
                var instrument = Stored(c => c.Get<Instrument>("ins-local"));
                Assert.False(Stored(c => c.Get<Supplier>(instrument.SupplierIdentifier).IsChanged));
                Assert.False(Stored(c => c.Get<InstrumentModel>(instrument.InstrumentModelIdentifier).IsChanged));
                Assert.Empty(Stored(c => c.Table<Supplier>().Where(s => s.Identifier == "sup-local").ToList()));
                Assert.Empty(Stored(c => c.Table<InstrumentModel>().Where(m => m.Identifier == "im-local").ToList()));
            }
        }

        [Fact]
        public void F10_SyncCollectionsSendsEveryFinishedOneThenOffersToClearTheAmbientSettings()
        {
            using (var session = new AppSession())
            {
                var screen = WithCollection(session);
                var finished = Insert("ins-ter007");
                var unfinished = Insert("ins-ter007", c => c.IsFinished = false);
                // MAN-001's supplier and model were changed on the device; TER-007 has neither.
                Stored(c => c.Execute("update suppliers set IsChanged=1 where Identifier=?", "sup-wika") + c.Execute("update instruments_models set IsChanged=1 where Identifier=?", "im-ma100")
                            + c.Execute("update instruments set SupplierIdentifier=null, InstrumentModelIdentifier=null where Identifier=?", "ins-ter007"));
                // An ambient setting is stored so the prompt after syncing has something to clear.
                Preferences.Set("TemperatureInitial", "20.5");
                CollectionsPage(screen);

                // Offline, sending stops at the "not available" message, and OK and No close the
                // prompts with nothing sent.
                Connectivity.NetworkAccess = NetworkAccess.None;
                Assert.Contains("The service is not available.", screen.Tap("Sync collections"));
                screen.Answer("OK");
                screen.Answer("No");
                Connectivity.NetworkAccess = NetworkAccess.Internet;
                // Online, the confirmed sync sends every finished unsynced collection, here
                // MAN-001 and the finished TER-007, so two end up synced and the unfinished one is
                // left. Yes on the follow-up prompt removes the ambient setting.
                Assert.Contains("Sync the collections now?", screen.Tap("Sync collections"));
                Assert.Contains("All collections were synced.", screen.Answer("Yes"));
                Assert.Contains("Clear the global ambient condition settings?", screen.Answer("OK"));
                screen.Answer("Yes");
                Assert.Null(Preferences.Get("TemperatureInitial", null));
                Assert.True(StoredCollection(finished.Identifier).IsSynced);
                Assert.False(StoredCollection(unfinished.Identifier).IsSynced);
                Assert.Equal(2, Stored(c => c.Table<Collection>().Count(x => x.IsSynced)));
                // The supplier and model flagged above are no longer marked changed. With nothing
                // left to send, a second tap reports that.
                Assert.False(Stored(c => c.Get<Supplier>("sup-wika").IsChanged || c.Get<InstrumentModel>("im-ma100").IsChanged));

                Assert.Contains("No collections to sync.", screen.Tap("Sync collections"));
            }
        }

        [Fact]
        public void F11_ADuplicateCollectionIsOnlyResentAndAcceptingItMarksItValid()
        {
            using (var session = new AppSession())
            {
                var screen = SignedIn(session);
                // A collection the server already holds shows a "Sync again" tag on its card and
                // no plain Sync entry in its sheet.
                var collection = Insert("ins-man001", c => c.StatusValidate = EStatusColectValidate.COLECT_DUPLICATE);
                Assert.Contains($"{collection.Code} | Not synced | MAN-001 • Manômetro | 1052 | • | Indústria Química Alfa Ltda | {Today} | Sync again", CollectionsPage(screen));

                var sheet = screen.Tap(collection.Code);
                Assert.DoesNotContain("- Sync\n", sheet);
                Assert.Contains("already exists on the server. Send it anyway?", screen.Tap("Sync again"));
                // No keeps the collection unsynced. Yes resends it, marks it synced and sets its
                // status to OK.
                Assert.DoesNotContain("All collections were synced.", screen.Answer("No"));
                Assert.False(StoredCollection(collection.Identifier).IsSynced);
                screen.Tap(collection.Code);
                screen.Tap("Sync again");
                Assert.Contains("All collections were synced.", screen.Answer("Yes"));
                var stored = StoredCollection(collection.Identifier);
                Assert.True(stored.IsSynced);
                Assert.Equal(EStatusColectValidate.OK, stored.StatusValidate);
            }
        }

        [Fact]
        public void F12_ReviewingADuplicateInstrumentMovesTheTablesToTheChosenBandOfTheRegisteredOne()
        {
            using (var session = new AppSession())
            {
                // THG-002 belongs to order 1053, so only that order is downloaded.
                var screen = SignedIn(session, "1053");
                var collection = DuplicateOfThg002();
                CollectionsPage(screen);

                screen.Tap(collection.Code);
                screen.Tap("Review instrument");
                // Review instrument offers three choices. Editing the local copy shows its serial
                // number, and Cancel leaves without showing the local band. Replace instrument
                // lists the local band next to the tables.
                Assert.Contains("Serial number: LOCAL-1", screen.Answer("Edit local instrument"));
                screen.Back();
                screen.Answer("Discard");
                screen.Tap(collection.Code);
                screen.Tap("Review instrument");
                Assert.DoesNotContain("Faixa local", screen.Answer("Cancel"));
                screen.Tap(collection.Code);
                screen.Tap("Review instrument");
                Assert.Contains("Faixa local: 0°C to 50°C", screen.Answer("Replace instrument"));
                // Tapping the table opens band selection, where THG-002's Umidade band is chosen.
                // Confirming and answering Yes resend the collection on THG-002, move the table to
                // that band and remove the local copy.
                Assert.Contains("popup: Select band", screen.Tap("Temperatura"));
                Assert.Contains("| Umidade: 10%UR to 90%UR", screen.Tap("Umidade"));
                screen.Tap("ic_check");

                Assert.DoesNotContain("Instrument code already in use", screen.Answer("Yes"));
                var stored = StoredCollection(collection.Identifier);
                Assert.Equal(("ins-thg002", EStatusColectValidate.OK), (stored.InstrumentIdentifier, stored.StatusValidate));
                Assert.Equal("ib-thg002-umi", Stored(c => c.Get<CalRegTable>("tbl-1").BandIdentifier));
                Assert.True(Stored(c => c.Get<Instrument>("ins-local").Removed));
            }
        }

        [Fact]
        public void F12_ARegisteredInstrumentWithNoBandsOffersNoBandForATable()
        {
            using (var session = new AppSession())
            {
                var screen = SignedIn(session, "1053");
                // Marking every THG-002 band removed leaves nothing to offer. Replace warns about
                // this, and after No, tapping the table shows no single-band notice.
                Stored(c => c.Execute("update instrument_bands set Removed=1 where InstrumentIdentifier=?", "ins-thg002"));
                var collection = DuplicateOfThg002();
                CollectionsPage(screen);

                screen.Tap(collection.Code);
                screen.Tap("Review instrument");
                Assert.Contains("has no bands", screen.Answer("Replace instrument"));
                screen.Answer("No");
                Assert.DoesNotContain("only one band", screen.Tap("Temperatura"));
            }
        }
    }
}
