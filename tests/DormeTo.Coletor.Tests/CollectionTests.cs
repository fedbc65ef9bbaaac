/*
 * Checks the model layer against a scratch database opened per test by TestDatabase: how the next
 * collection code is worked out, that questionnaire rows are stored, and how Instrument.Import
 * merges a server list into rows already on the device. Each test writes its setup rows through a
 * connection that it closes before calling the code under test. It then reads the results through
 * a fresh connection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Model;
using Newtonsoft.Json;
using Xunit;

namespace DormeTo.Coletor.Tests
{
    public class CollectionTests
    {
        [Fact]
        public void GetNextCodeWithoutAFormatCountsOn()
        {
            // TestDatabase is disposed at the end of this block, so the rows inserted here do not
            // leak into other tests.
            using (new TestDatabase())
            {
                using (var conn = new Database().GetConnection())
                {
                    // Units 4 and 5 each get one stored code, so each unit's next code is built
                    // only from its own last number.
                    conn.Insert(new Collection { Identifier = "d", UnitId = 4, Code = "000009" });
                    conn.Insert(new Collection { Identifier = "e", UnitId = 5, Code = "07-000041" });
                }

                // Unit 4 has no code format, so the number counts on with its width kept: "000009"
                // becomes "000010".
                Assert.Equal("000010", Collection.GetNextCode(new Unit { Id = 4 }));
                // With the format "${device}-${number}" and device code 7, the last code
                // "07-000041" gives number 41 + 1 = 42, printed as "07-000042".
                Assert.Equal("07-000042", Collection.GetNextCode(new Unit { Id = 5, PreserveCollectionCode = true, DeviceCode = 7, CollectionCodeFormat = "${device}-${number}" }));
            }
        }

        [Fact]
        public void QuestionnaireRowsWithATagAreStored()
        {
            using (new TestDatabase())
            using (var conn = new Database().GetConnection())
            {
                // The four questionnaire tables are created explicitly before the insert, which
                // expects the Answer table to exist.
                conn.CreateTables<Answer, Question, QuestionOption, Attachment>();
                conn.Insert(new Answer { Description = "NAO", Tag = 1 });
                Assert.Equal("NAO", conn.Table<Answer>().First().Description);
            }
        }

        [Fact]
        public async Task ImportWritesTheServerListAndReplacesRemovedRows()
        {
            // Newtonsoft accepts the single-quoted JSON, which builds one instrument with a type,
            // customer, order, band, band reference and field nested inside it.
            var items = JsonConvert.DeserializeObject<List<Instrument>>(@"[{
                'Identifier': 'i1', 'Code': 'BAL-01',
                'InstrumentType': { 'Identifier': 't1', 'Name': 'Balance' },
                'Customer': { 'Identifier': 'c1', 'Name': 'ACME' },
                'OrderService': { 'Identifier': 'so1', 'Code': 'OS-1' },
                'InstrumentBands': [{ 'Identifier': 'b1', 'MeasurementUnit': { 'Identifier': 'mu1', 'Abbreviation': 'kg' },
                    'InstrumentBandsReferences': [{ 'Identifier': 'r1', 'Value': 10 }] }],
                'Fields': [{ 'Identifier': 'f1', 'ValueText': 'new' }] }]");
            using (new TestDatabase())
            {
                using (var conn = new Database().GetConnection())
                {
                    // A local copy of i1 marked as removed, plus a reference r0 and a field f0
                    // that the server list lacks, must be overwritten or dropped by the import.
                    conn.Insert(new Instrument { Identifier = "i1", Code = "OLD", Removed = true });
                    conn.Insert(new InstrumentBandReference { Identifier = "r0", InstrumentBandIdentifier = "b1" });
                    conn.Insert(new Field { Identifier = "f0", FkIdentifier = "i1" });
                }

                // The 3 is expected to become the UnitId of the imported instrument.
                await Instrument.Import(items, 3);

                using (var conn = new Database().GetConnection())
                {
                    var instrument = conn.Get<Instrument>("i1");
                    Assert.False(instrument.Removed);
                    // The nested objects' identifiers are expected to be flattened into the
                    // instrument's own foreign-key columns.
                    Assert.Equal(("BAL-01", 3, "t1", "c1", "so1"), (instrument.Code, instrument.UnitId, instrument.InstrumentTypeIdentifier, instrument.CustomerIdentifier, instrument.ServiceOrderIdentifier));
                    Assert.Equal("i1", conn.Get<InstrumentBand>("b1").InstrumentIdentifier);
                    // ToList runs the query first, so the Select runs in memory. Only r1 may
                    // remain, so the old r0 of band b1 was replaced.
                    Assert.Equal(new[] { "r1" }, conn.Table<InstrumentBandReference>().ToList().Select(r => r.Identifier));
                    Assert.Equal(new[] { "f1" }, conn.Table<Field>().ToList().Select(f => f.Identifier));
                    // The order so1 is expected to be created by the import and to count its one
                    // instrument.
                    Assert.Equal(1, conn.Get<ServiceOrder>("so1").TotalInstruments);
                }
            }
        }
    }
}
