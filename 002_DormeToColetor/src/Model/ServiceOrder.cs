/*
 * Stores service orders of a unit in the SQLite table "service_orders", with an in-memory
 * customer, instruments and customer sectors, plus selection and first/last flags for lists.
 * TotalInstruments and TotalSamples are stored counts that Instrument.Import recomputes, and
 * TotalFormated turns them into a short lowercase summary. The static readers return orders that
 * are neither removed nor finalized, split by whether they run in the field. They attach each
 * order's customer from the unit's customer list.
 */
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DormeTo.Coletor.Model
{
    [Table("service_orders"), Preserve(AllMembers = true)]
    public partial class ServiceOrder : Base
    {
        private bool _isSelected = false;

        public int UnitId { get; set; }
        [Ignore]
        public Unit Unit { get; set; }

        public string Code { get; set; }
        /// <summary>
        /// The place decides which isField list the order appears in: Field for true, any other
        /// place for false.
        /// </summary>
        public EExecutionPlace PlaceExecution { get; set; }
        public string CustomerIdentifier { get; set; }
        [Ignore]
        public Customer Customer { get; set; }

        [Ignore]
        public List<Instrument> Instruments { get; set; }

        [Ignore]
        public List<CustomerSector> CustomerSectors { get; set; }

        public bool IsFinalized { get; set; }

        [Ignore]
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        [Ignore]
        public string CodeFormated
        {
            // "code • customer name" once Customer is loaded, otherwise just the code.
            get { return Customer != null ? $"{Code} • {Customer.Name}" : Code; }
        }

        /// <summary>
        /// Both totals are stored; Instrument.Import recounts them from the instruments table.
        /// </summary>
        public int TotalSamples { get; set; }

        public int TotalInstruments { get; set; }

        private bool _isFirst = false;

        [Ignore]
        public bool IsFirst
        {
            get => _isFirst;
            set => SetProperty(ref _isFirst, value);
        }

        private bool _isLast = false;

        [Ignore]
        public bool IsLast
        {
            get => _isLast;
            set => SetProperty(ref _isLast, value);
        }

        [Ignore, JsonIgnore]
        public string TotalFormated
        {
            get
            {
                // Each count gives a plural resource text above 1, "1" plus the singular word at
                // 1, and nothing at 0. TotalInstruments 3 and TotalSamples 1 give the instruments
                // text, then " / ", then "1" and the sample word, all lowercased.
                var totalSamples = "";

                if (TotalSamples > 1)
                    totalSamples = String.Format(AppResources.TotalSamples, TotalSamples).ToLower();
                else if (TotalSamples == 1)
                    totalSamples = $"1 {AppResources.Sample}".ToLower();

                var totalInstruments = "";

                if (TotalInstruments > 1)
                    totalInstruments = String.Format(AppResources.TotalInstruments, TotalInstruments).ToLower();
                else if (TotalInstruments == 1)
                    totalInstruments = $"1 {AppResources.Instrument}".ToLower();

                // Instruments come first when both exist. With only samples, or with neither, the
                // last branch returns the samples text, which is empty when there are none.
                if (!String.IsNullOrWhiteSpace(totalSamples) && !String.IsNullOrWhiteSpace(totalInstruments))
                    return $"{totalInstruments} / {totalSamples}";
                else if (String.IsNullOrWhiteSpace(totalSamples) && !String.IsNullOrWhiteSpace(totalInstruments))
                    return $"{totalInstruments}";
                else
                    return $"{totalSamples}";
            }
        }

        /// <summary>
        /// Returns orders not removed and not finalized, split by field place and sorted by code,
        /// with their customers from the same unit attached. An order whose customer is not found
        /// keeps Customer null.
        /// </summary>
        public static List<ServiceOrder> GetServiceOrders(SQLiteConnection conn, int unitId, bool isField)
        {
            var customers = conn.Table<Customer>().Where(c => c.UnitId == unitId).ToList();

            var serviceOrders = isField
                ? conn.Table<ServiceOrder>().Where(so => !so.Removed && !so.IsFinalized && so.UnitId == unitId && so.PlaceExecution == EExecutionPlace.Field).ToList()
                : conn.Table<ServiceOrder>().Where(so => !so.Removed && !so.IsFinalized && so.UnitId == unitId && so.PlaceExecution != EExecutionPlace.Field).ToList();

            foreach (var so in serviceOrders)
                so.Customer = customers.FirstOrDefault(c => c.Identifier == so.CustomerIdentifier);

            return serviceOrders.OrderBy(os => os.Code).ToList();
        }
        /// <summary>
        /// Counts the same orders the three-argument GetServiceOrders returns, without loading
        /// them.
        /// </summary>
        public static int GetServiceOrdersCount(SQLiteConnection conn, int unitId, bool isField)
        {
            if (!isField)
                return conn.Table<ServiceOrder>().Count(so => !so.Removed && !so.IsFinalized && so.UnitId == unitId && so.PlaceExecution != EExecutionPlace.Field);

            return conn.Table<ServiceOrder>().Count(so => !so.Removed && !so.IsFinalized && so.UnitId == unitId && so.PlaceExecution == EExecutionPlace.Field);
        }

        /// <summary>
        /// Uses the same filter without the field split.
        /// </summary>
        public static List<ServiceOrder> GetServiceOrders(SQLiteConnection conn, int unitId)
        {
            var customers = conn.Table<Customer>().Where(c => c.UnitId == unitId).ToList();

            var serviceOrders = conn.Table<ServiceOrder>().Where(so => !so.Removed && !so.IsFinalized && so.UnitId == unitId).OrderBy(os => os.Code).ToList();

            foreach (var so in serviceOrders)
                so.Customer = customers.FirstOrDefault(c => c.Identifier == so.CustomerIdentifier);

            return serviceOrders.OrderBy(os => os.Code).ToList();
        }
    }
}
