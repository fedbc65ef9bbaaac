/*
 * Drives the headless app through starting a collection and filling in its tabs, then checks both
 * the rendered screen text and the rows the app stored. Each test opens its own AppSession, so the
 * seed data, data folder and stub server are fresh for every test. The helpers chain in order:
 * SignInWithOrders, then NewCollection, then AddTable, and Open bundles the first two. Point
 * headers appear in brackets and table cells as "- header | tag | value" lines; Stored reads the
 * database once the app has written it.
 */
using System;
using System.Linq;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Model;
using Headless;
using Xamarin.Essentials;
using Xunit;

namespace DormeTo.Coletor.Tests
{
    /// <summary>
    /// Issue 17: starting a collection from an instrument and filling in its tabs (JOBS.md F3, F4a-F4k),
    /// on the seed's procedure PE-001 (MAN-001: 0-1000 kPa, its table's points at 0/25/50/75/100 % of
    /// the band; MAN-015: 0-10 bar).
    /// </summary>
    public class CollectionDataJobTests
    {
        private const string KpaTable = "Pressão - ascendente e descendente";

        /// <summary>
        /// Downloads two service orders by tapping their entries in the search list, and ic_check
        /// confirms the selection.
        /// </summary>
        private static void SignInWithOrders(AppSession session)
        {
            session.SignIn();
            session.Screen.Tap("DOWNLOAD SERVICE ORDER");
            session.Screen.Tap("Search in list");
            session.Screen.Tap("1052 • Indústria Química Alfa Ltda");
            session.Screen.Tap("1053 • Usina Beta S.A.");
            session.Screen.Tap("ic_check");
        }

        /// <summary>
        /// Opens the instrument from the side menu and returns the text shown after New collection.
        /// That text is the collection page unless a prompt comes first, as in the unsynced case
        /// below.
        /// </summary>
        private static string NewCollection(HeadlessScreen screen, string instrument)
        {
            screen.Menu();
            screen.Tap("Instruments");
            screen.Tap(instrument);
            return screen.Tap("New collection");
        }

        private static HeadlessScreen Open(AppSession session, string instrument = "MAN-001")
        {
            SignInWithOrders(session);
            NewCollection(session.Screen, instrument);
            return session.Screen;
        }

        /// <summary>
        /// Adds one table through the Tables tab and returns the Values tab, where the table's
        /// points and columns are listed. The table must be offered for this to work, and F4c shows
        /// that depends on the instrument's band.
        /// </summary>
        private static string AddTable(HeadlessScreen screen, string table = KpaTable)
        {
            screen.Tap("Tables");
            screen.Tap("Add tables");
            screen.Tap(table);
            screen.Tap("ic_check");
            return screen.Tap("Values");
        }

        /// <summary>
        /// Opens a connection of its own for each read and disposes it when the lambda returns.
        /// Every lambda therefore materialises its result with Single, ToList or a count before the
        /// connection closes.
        /// </summary>
        private static T Stored<T>(Func<SQLite.SQLiteConnection, T> read)
        {
            using (var conn = new Database().GetConnection())
                return read(conn);
        }

        [Fact]
        public void F3_NewCollectionsAreNumberedInTheUnitsCodeFormat()
        {
            using (var session = new AppSession())
            {
                SignInWithOrders(session);
                // With the network off, the code shown can only come from local data: the unit's
                // device code, a running number and the current year.
                Connectivity.NetworkAccess = NetworkAccess.None;
                var device = Stored(c => c.Table<Unit>().Single().DeviceCode.Value);
                var year = DateTime.Today.Year;

                var page = NewCollection(session.Screen, "MAN-001");
                Assert.Contains("== Collection data ==", page);
                // With a device code of 3, the first code reads "03-000001/" followed by the
                // current year. Saving it and then starting one on MAN-015 must give "03-000002/",
                // so the running number is shared across instruments.
                Assert.Contains($"Collection code: {device:00}-000001/{year}", page);
                session.Screen.Tap("ic_check");
                session.Screen.Tap("MAN-015");

                Assert.Contains($"Collection code: {device:00}-000002/{year}", session.Screen.Tap("New collection"));
            }
        }

        [Fact]
        public void F3_AnUnsyncedCollectionStopsANewOneOnlineAndIsAskedAboutOffline()
        {
            using (var session = new AppSession())
            {
                var screen = Open(session);
                // Online, the code shown begins with "0000" rather than the device format that F3
                // checks offline, and saving leaves the collection unsynced.
                Assert.Contains("Collection code: 0000", screen.Screen());
                screen.Tap("ic_check");
                screen.Tap("close_circle");
                screen.Tap("MAN-001");

                // Online, an unsynced collection blocks a new one outright. Offline, the same tap
                // asks first: No returns to the Instruments list and Yes opens a new collection
                // page.
                Assert.Contains("not synced. Sync it before", screen.Tap("New collection"));
                screen.Answer("OK");
                Connectivity.NetworkAccess = NetworkAccess.None;
                screen.Tap("MAN-001");
                screen.Tap("New collection");
                Assert.Contains("== Instruments ==", screen.Answer("No"));
                screen.Tap("MAN-001");
                screen.Tap("New collection");
                Assert.Contains("== Collection data ==", screen.Answer("Yes"));
            }
        }

        [Fact]
        public void F4a_GeneralDataIsStoredWithTheCollection()
        {
            using (var session = new AppSession())
            {
                var screen = Open(session);
                // Pickers are chosen by their shown names, while the stored row holds the seed
                // identifiers behind them; the tuple below compares all four in one assertion.
                screen.Pick("Calibration type", "Calibração rastreada");
                screen.Pick("Performed by", "Bruno Lima");
                screen.Tap("In the field");
                screen.Type("Notes", "Leituras com óleo");
                screen.Tap("ic_check");

                var saved = Stored(c => c.Table<Collection>().Single());
                Assert.Equal(("ct-ras", "usr-bruno", true, "Leituras com óleo"), (saved.CalibrationTypeIdentifier, saved.PerformerIdentifier, saved.IsFieldCalibration, saved.Observation));
            }
        }

        // The preferences' defaults starting a new collection are PreferencesJobTests' (H4).
        [Fact]
        public void F4b_AmbientConditionsTakeTheChosenEnvironmentStandards()
        {
            using (var session = new AppSession())
            {
                var screen = Open(session);
                // Sets a final humidity and picks one standard for temperature and one for
                // humidity. The delete icon with Remove then clears the temperature standard, so
                // only humidity's identifier is stored and temperature's is null.
                screen.Tap("Ambiente");
                screen.Type("HumidityFinal", "48");
                screen.Tap("TemperatureStandard");
                screen.Tap("Temperatura: 0 a 50°C");
                screen.Tap("ic_check");
                screen.Tap("HumidityStandard");
                screen.Tap("Umidade: 10 a 90%UR");
                Assert.Contains("Select standard: TH-003", screen.Tap("ic_check"));
                screen.Tap("ic_delete");
                screen.Answer("Remove");
                screen.Tap("ic_check");

                var saved = Stored(c => c.Table<Collection>().Single());
                Assert.Equal((48m, "sb-th003-umi", null), (saved.HumidityFinal, saved.HumidityStandardIdentifier, saved.TemperatureStandardIdentifier));
            }
        }

        [Fact]
        public void F4c_OnlyTheTablesFittingTheInstrumentsBandAreOfferedAndAddedWithTheirPoints()
        {
            using (var session = new AppSession())
            {
                var screen = Open(session);
                // Tables whose band does not fit MAN-001's 0-1000 kPa band are not offered. The
                // list holds the kPa table but no line beginning "Pressão - ascendente |".
                screen.Tap("Tables");
                var offered = screen.Tap("Add tables");
                Assert.Contains(KpaTable, offered);
                Assert.DoesNotContain("Pressão - ascendente |", offered);
                screen.Tap(KpaTable);
                screen.Tap("ic_check");

                var values = screen.Tap("Values");
                // For 0-1000 kPa, the fourth point is 0.75 × 1000 = 750 kPa and the fifth is 1000
                // kPa. The last row carries the point label P5.
                Assert.Contains("[1. 0 kPa]", values);
                Assert.Contains("[4. 750 kPa]", values);
                Assert.Contains("[5. 1000 kPa]", values);
                Assert.Contains("- Ponto | P5", values);
            }
        }

        [Fact]
        public void F4d_ATableIsRemovedOnlyWhenConfirmed()
        {
            using (var session = new AppSession())
            {
                var screen = Open(session);
                AddTable(screen);
                screen.Tap("Tables");
                screen.Tap(KpaTable);
                // Cancel on the removal prompt must leave the table listed. Remove then drops it
                // together with the parameter that came with it, so Parameters no longer shows
                // "Posição de montagem".
                Assert.Contains(KpaTable, screen.Answer("Cancel"));
                screen.Tap(KpaTable);
                screen.Answer("Remove");

                Assert.Contains("No tables selected.", screen.Tap("Values"));
                Assert.DoesNotContain("Posição de montagem", screen.Tap("Parameters"));
            }
        }

        [Fact]
        public void F4c_ShowAllWithNoTableForTheCalibrationTypeShowsAnEmptyList()
        {
            using (var session = new AppSession())
            {
                // TER-007 takes the Temperatura table first. The calibration type is then changed
                // to one with no table for this instrument, and SHOW ALL must report that none is
                // available.
                var screen = Open(session, "TER-007");
                AddTable(screen, "Temperatura");
                screen.Tap("General");
                screen.Pick("Calibration type", "Calibração rastreada");
                screen.Tap("Tables");
                screen.Tap("Add tables");

                Assert.Contains("No tables available.", screen.Tap("SHOW ALL"));
            }
        }

        [Fact]
        public void F4e_ParametersGetOneInputEachAndKeepTheirValues()
        {
            using (var session = new AppSession())
            {
                var screen = Open(session);
                screen.Tap("Parameters");
                screen.Pick("Fluido de trabalho", "Água");
                // The angle is entered as degrees and minutes but stored as one number: 5 + 30 /
                // 60 = 5.5.
                screen.Type("txtAngle", "5");
                screen.Type("txtMinute", "30");
                // Adding the table afterwards brings its own parameter, shown as "Vertical" and
                // stored with the table's identifier.
                AddTable(screen);
                Assert.Contains("Posição de montagem: Vertical", screen.Tap("Parameters"));
                screen.Tap("ic_check");

                var values = Stored(c => c.Table<CalParameter>().ToList().ToDictionary(p => p.ParameterIdentifier));
                Assert.Equal("Água", values["par-fluido"].ValueText);
                Assert.Equal(5.5m, values["par-inclinacao"].ValueNumeric);
                Assert.NotNull(values["par-posicao"].TableIdentifier);
            }
        }

        [Fact]
        public void F4f_ANewPointOutsideTheKpaBandGetsThePressureStandardsBarBandConverted()
        {
            using (var session = new AppSession())
            {
                var screen = Open(session);
                AddTable(screen);
                screen.Tap("Add new point");
                // 1500 kPa lies above the 1000 kPa band, yet it is still added as the sixth point.
                // PD-001 is then chosen for the table, and the bands are read after going back and
                // saving.
                screen.Type("Reference value", "1500");
                Assert.Contains("[6. 1500 kPa]", screen.Tap("ic_check"));

                screen.Tap("Selected standards");
                screen.Tap("ic_dots_vertical");
                screen.Tap("Select standard");
                screen.Tap("PD-001");
                screen.Tap("ic_check");
                screen.Back();
                screen.Tap("ic_check");

                var bands = Stored(c => c.Table<CalStandardBand>().ToList().ToDictionary(b => b.StandardBandIdentifier, b => b.ColumnsRows));
                // The test expects every entry of the bar band to name row 5, the sixth point when
                // rows count from zero, just as F4k's "2,0" names the first row. No entry of the
                // kPa band names that row.
                Assert.Equal("2,5;3,5;4,5", bands["sb-pd001-bar"]);
                Assert.DoesNotContain(",5", bands["sb-pd001-kpa"]);
            }
        }

        [Fact]
        public void F4g_ARowsReadingsAreEnteredCopiedToTheNextRowAndLogged()
        {
            using (var session = new AppSession())
            {
                var screen = Open(session);
                AddTable(screen);
                // Opening the 250 kPa row shows its label P2 and no error text. Copy, then Next to
                // the 500 kPa row, then paste fills that row's ascending reading with 250.4.
                var row = screen.Tap("2. 250 kPa");
                Assert.Contains("P2", row);
                Assert.DoesNotContain("Erro", row);
                screen.Type("Leitura ascendente", "250.4");
                screen.Type("Padrão", "250.1");
                screen.Tap("content_copy");
                screen.Tap("Next");
                Assert.Contains("Leitura ascendente: 250.4", screen.Tap("content_paste"));
                var values = screen.Tap("ic_check");

                Assert.Contains("- Padrão | SMP | 250.1", values);
                // The paste makes two rows hold 250.4, yet ReadLog ends up with exactly the two
                // typed columns. Only typed values are logged, and the pasted copy adds no entry.
                Assert.Equal(2, values.Split('\n').Count(l => l.Contains("Leitura ascendente | SMC | 250.4")));
                screen.Tap("ic_check");
                Assert.Equal(new[] { "Leitura ascendente", "Padrão" }, Stored(c => c.Table<ReadLog>().ToList().Select(l => l.Header).OrderBy(h => h).ToArray()));
            }
        }

        [Fact]
        public void F4h_SequentialEntryWalksDownTheColumnThenUpTheNextFromTheLastRow()
        {
            using (var session = new AppSession())
            {
                var screen = Open(session);
                AddTable(screen);
                // Sequential entry starts at the column's first row, 0 kPa, and four Next taps
                // reach 1000 kPa. The fifth Next moves to the descending column at that same last
                // row, and the one after walks up to 750 kPa.
                screen.Tap("Leitura ascendente | SMC");
                screen.Type("txtValue", "0.2");
                for (var i = 0; i < 4; i++)
                    screen.Tap("Next");
                Assert.Contains("1000 kPa", screen.Type("txtValue", "1000.3"));
                var next = screen.Tap("Next");
                Assert.Contains("Leitura descendente\nSMC\nReference value\n1000 kPa", next);
                screen.Type("txtValue", "1000.1");
                Assert.Contains("Reference value\n750 kPa", screen.Tap("Next"));
                var values = screen.Tap("Close");

                Assert.Contains("- Leitura ascendente | SMC | 0.2", values);
                Assert.Contains("- Leitura ascendente | SMC | 1000.3", values);
                Assert.Contains("- Leitura descendente | SMC | 1000.1", values);
            }
        }

        [Fact]
        public void F4h_APointIsRemovedBesideAOneRowStandardAndPreviousReturnsWhereNextLeft()
        {
            using (var session = new AppSession())
            {
                var screen = Open(session);
                // The seed column is set to walk upward in the database before AddTable runs, so
                // the order is already in place when the table is added.
                Stored(c => c.Execute("update reg_columns set \"Order\"=? where Identifier=?", Enums.EColumnOrder.ToUp, "col-kpa-4"));
                AddTable(screen);
                screen.Tap("Leitura ascendente | SMC");
                screen.Tap("Standard");
                screen.Tap("Select standard");
                screen.Tap("PD-001");
                screen.Tap("ic_check");
                // With PD-001 chosen on this row only, Remove reference drops the 0 kPa point, and
                // 250 kPa becomes point 1.
                screen.Tap("Reference options");
                screen.Tap("Remove reference");
                Assert.Contains("[1. 250 kPa]", screen.Answer("Remove"));

                screen.Tap("Leitura descendente | SMC");
                // From the descending column at 250 kPa, Next moves to the Padrão column at 1000
                // kPa, and Previous must land back on the row that Next left.
                Assert.Contains("Padrão\nSMP\nReference value\n1000 kPa", screen.Tap("Next"));
                Assert.Contains("Leitura descendente\nSMC\nReference value\n250 kPa", screen.Tap("Previous"));
            }
        }

        [Fact]
        public void F4i_SmcOrSmpValuesAreFilledWithTheReferenceOrCleanedAndCancelChangesNothing()
        {
            using (var session = new AppSession())
            {
                var screen = Open(session);
                AddTable(screen);
                screen.Tap("ic_dots_vertical");
                // Fill SMP values copies each row's reference into the SMP column only: the 750
                // kPa row's Padrão shows 750 while its SMC reading stays empty. Cancel on the same
                // menu leaves the value in place, and Clear SMP values removes it.
                var filled = screen.Answer("Fill SMP values");
                Assert.Contains("- Padrão | SMP | 750", filled);
                Assert.DoesNotContain("- Leitura ascendente | SMC | 750", filled);
                screen.Tap("ic_dots_vertical");
                Assert.Contains("- Padrão | SMP | 750", screen.Answer("Cancel"));
                screen.Tap("ic_dots_vertical");

                Assert.DoesNotContain("- Padrão | SMP | 750", screen.Answer("Clear SMP values"));
            }
        }

        [Fact]
        public void F4j_ASetOfWeightsIsCombinedToEachReferenceValueInTheTablesUnit()
        {
            using (var session = new AppSession())
            {
                var screen = Open(session);
                AddTable(screen);
                screen.Tap("Selected standards");
                screen.Tap("ic_dots_vertical");
                screen.Tap("Select standard");
                screen.Tap("PP-004");
                screen.Tap("ic_check");
                // PP-004's bands are combined to reach each reference value in the table's unit. A
                // reference of 0 has no combination and is reported; Yes and OK then lead to the
                // band list.
                Assert.Contains("No combination of bands found for reference value 0", screen.Answer("Yes"));
                var bands = screen.Answer("OK");
                Assert.Contains("Massa 3: 5 a 5bar", bands);

                screen.Back();
                var values = screen.Screen();
                Assert.Contains("[3 bands from 1 standard]", values);
                // Each Padrão line ends with the number of bands combined for its row. The 0 kPa
                // row has none, so its line ends at the SMP tag, and the other four rows need 1,
                // 1, 2 and 3 bands.
                var counts = values.Split('\n').Where(l => l.StartsWith("- Padrão | SMP")).Select(l => l.Split('|').Last().Trim()).ToArray();
                Assert.Equal(new[] { "SMP", "1", "1", "2", "3" }, counts);
            }
        }

        [Fact]
        public void F4k_SavingStoresTheTablesRowsAndStandardsAndListsTheCollection()
        {
            using (var session = new AppSession())
            {
                var screen = Open(session);
                AddTable(screen);
                screen.Tap("Leitura ascendente | SMC");
                screen.Type("txtValue", "0.2");
                // The value 0.2 is typed into the first row's ascending column and PD-001 is
                // chosen as that row's standard, so the stored band names that row.
                screen.Tap("Standard");
                screen.Tap("Select standard");
                screen.Tap("PD-001");
                screen.Tap("ic_check");
                screen.Tap("Close");
                screen.Tap("ic_check");
                screen.Menu();
                // After saving, the collection is listed under its instrument and order and stays
                // unsynced. It owns one tb-pre-kpa table whose five rows hold only the value 0.2,
                // plus one band, and MAN-001's collection count rises to 1.
                Assert.Contains("MAN-001 • Manômetro | 1052", screen.Tap("Collections"));

                var saved = Stored(c => (c.Table<Collection>().Single(), c.Table<CalRegTable>().Single(), c.Table<CalRegRow>().OrderBy(r => r.RowIndex).ToList(), c.Table<CalStandardBand>().Single(), c.Get<Instrument>("ins-man001").Collections));
                Assert.False(saved.Item1.IsSynced);
                Assert.Equal((saved.Item1.Identifier, "tb-pre-kpa"), (saved.Item2.CollectionIdentifier, saved.Item2.TableIdentifier));
                Assert.Equal(new decimal?[] { 0.2m, null, null, null, null }, saved.Item3.Select(r => r.Value01));
                Assert.Equal(("sb-pd001-kpa", "2,0"), (saved.Item4.StandardBandIdentifier, saved.Item4.ColumnsRows));
                Assert.Equal(1, saved.Item5);
            }
        }
    }
}
