using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Model;
using Newtonsoft.Json;
using Xunit;

namespace DormeTo.Coletor.Tests
{
    public class CollectionTests
    {
        [Fact]
        public void GetNextCodeFollowsTheUnitFormatOrCountsOn()
        {
            var yy = DateTime.Today.ToString("yy");
            var lastYear = DateTime.Today.AddYears(-1).ToString("yy");
            using (new TestDatabase())
            {
                using (var conn = new Database().GetConnection())
                {
                    conn.Insert(new Collection { Identifier = "a", UnitId = 3, Code = $"07-000041/{yy}" });
                    conn.Insert(new Collection { Identifier = "b", UnitId = 3, Code = $"07-000099/{lastYear}" });
                    conn.Insert(new Collection { Identifier = "c", UnitId = 3, Code = $"07-000050/{yy}", Removed = true });
                    conn.Insert(new Collection { Identifier = "d", UnitId = 4, Code = "000009" });
                }

                var formatted = new Unit { Id = 3, PreserveCollectionCode = true, DeviceCode = 7, CollectionCodeFormat = "${device}-${number}/${year2}" };
                Assert.Equal($"07-000042/{yy}", Collection.GetNextCode(formatted));
                Assert.Equal("000010", Collection.GetNextCode(new Unit { Id = 4 }));
            }
        }

        [Fact]
        public async Task ImportWritesTheServerListAndReplacesRemovedRows()
        {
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
                    conn.Insert(new Instrument { Identifier = "i1", Code = "OLD", Removed = true });
                    conn.Insert(new InstrumentBandReference { Identifier = "r0", InstrumentBandIdentifier = "b1" });
                    conn.Insert(new Field { Identifier = "f0", FkIdentifier = "i1" });
                }

                await Instrument.Import(items, 3);

                using (var conn = new Database().GetConnection())
                {
                    var instrument = conn.Get<Instrument>("i1");
                    Assert.False(instrument.Removed);
                    Assert.Equal(("BAL-01", 3, "t1", "c1", "so1"), (instrument.Code, instrument.UnitId, instrument.InstrumentTypeIdentifier, instrument.CustomerIdentifier, instrument.ServiceOrderIdentifier));
                    Assert.Equal("i1", conn.Get<InstrumentBand>("b1").InstrumentIdentifier);
                    Assert.Equal(new[] { "r1" }, conn.Table<InstrumentBandReference>().ToList().Select(r => r.Identifier));
                    Assert.Equal(new[] { "f1" }, conn.Table<Field>().ToList().Select(f => f.Identifier));
                    Assert.Equal(1, conn.Get<ServiceOrder>("so1").TotalInstruments);
                }
            }
        }

        [Fact]
        public void GetCollectionAssemblesTheStoredGraph()
        {
            using (new TestDatabase())
            using (var conn = new Database().GetConnection())
            {
                conn.Insert(new CalibrationType { Identifier = "ct1", Name = "Internal" });
                conn.Insert(new User { Identifier = "u1", Name = "Ana" });
                conn.Insert(new AccreditationArea { Identifier = "aa1" });
                conn.Insert(new InstrumentType { Identifier = "t1", AccreditationAreaIdentifier = "aa1" });
                conn.Insert(new Customer { Identifier = "c1" });
                conn.Insert(new ServiceOrder { Identifier = "so1" });
                conn.Insert(new Instrument { Identifier = "i1", InstrumentTypeIdentifier = "t1", CustomerIdentifier = "c1" });
                conn.Insert(new InstrumentBand { Identifier = "b1", InstrumentIdentifier = "i1", MeasurementUnitIdentifier = "mu1" });
                conn.Insert(new MeasurementUnit { Identifier = "mu1", Abbreviation = "kg" });
                conn.Insert(new InstrumentTypeParameter { Identifier = "p1", InstrumentTypeIdentifier = "t1", Name = "Load" });
                conn.Insert(new Collection { Identifier = "col1", InstrumentIdentifier = "i1", CalibrationTypeIdentifier = "ct1", PerformerIdentifier = "u1", ServiceOrderIdentifier = "so1" });
                conn.Insert(new CalParameter { Identifier = "cp1", CollectionIdentifier = "col1", ParameterIdentifier = "p1" });
                conn.Insert(new RegTable { Identifier = "rt1" });
                conn.Insert(new RegColumn { Identifier = "rc1", TableIdentifier = "rt1", Index = 0, Type = EColumnType.SMC });
                conn.Insert(new RegColumn { Identifier = "rc2", TableIdentifier = "rt1", Index = 1, Type = EColumnType.SMP });
                conn.Insert(new CalRegTable { Identifier = "crt1", CollectionIdentifier = "col1", TableIdentifier = "rt1", BandIdentifier = "b1" });
                conn.Insert(new CalParameter { Identifier = "cp2", TableIdentifier = "crt1", ParameterIdentifier = "p1" });
                conn.Insert(new CalRegRow { Identifier = "row1", TableIdentifier = "crt1", Value01 = 1, Value02 = 2 });
                conn.Insert(new CalRegRow { Identifier = "row2", TableIdentifier = "crt1", RowIndex = 1, Value01 = 1 });
                conn.Insert(new CalRegRow { Identifier = "other", TableIdentifier = "crt9", Value01 = 1 });

                var collection = Collection.GetCollection(conn, "col1");

                Assert.Equal(("Internal", "Ana", "so1"), (collection.CalibrationType.Name, collection.Performer.Name, collection.ServiceOrder.Identifier));
                Assert.Equal("aa1", collection.Instrument.InstrumentType.AccreditationArea.Identifier);
                Assert.Equal("kg", collection.Instrument.InstrumentBands.Single().MeasurementUnit.Abbreviation);
                Assert.Equal("Load", collection.Parameters.Single().Parameter.Name);
                var table = collection.Tables.Single();
                Assert.True(table.IsFirst && table.IsLast);
                Assert.Equal(("rt1", 2, "b1"), (table.Table.Identifier, table.Table.Columns.Count, table.Band.Identifier));
                Assert.Equal("Load", table.Parameters.Single().Parameter.Name);
                Assert.Equal(new[] { ("row1", true), ("row2", false) }, table.Rows.Select(r => (r.Identifier, r.IsFilled)));
                Assert.All(table.Rows, r => Assert.Same(table, r.Table));
            }
        }
    }
}
