/*
 * Maps scheduled visits to schedules, each with customer and contact links and two lists kept as
 * "::"-joined strings. The two readers load schedules and then fill the customer, the contact and
 * the split lists. SaveSchedule does the reverse: it writes the customer and contact first, then
 * joins the lists and stores the schedule itself.
 */
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Resources;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DormeTo.Coletor.Model
{
    [Table("schedules")]
    [Preserve(AllMembers = true)]
    public class Schedule : Base
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public DateTime BeginDate { get; set; }

        /// <summary>
        /// The date layout comes from the localized ScheduleDateFormated format string.
        /// </summary>
        public string BeginDateFormated => string.Format(AppResources.ScheduleDateFormated, this.BeginDate);

        public DateTime EndDate { get; set; }

        public string EndDateFormated => string.Format(AppResources.ScheduleDateFormated, this.EndDate);

        public EPriority Priority { get; set; }

        public string Vehicle { get; set; }

        [Ignore]
        public Customer Customer { get; set; }

        public string CustomerIdentifier { get; set; }

        [Ignore]
        public ContactCustomer ContactCustomer { get; set; }

        public string ContactCustomerIdentifier { get; set; }

        [Ignore]
        public List<string> ServiceOrders { get; set; }

        public string ServiceOrdersIdentifiers { get; set; }

        [Ignore]
        public List<string> Standards { get; set; }

        public string StandardsIdentifiers { get; set; }

        public static List<Schedule> GetSchedule(SQLiteConnection conn)
        {
            // Reads every schedule, including removed ones. Each schedule then runs two more
            // queries, one for its contact and one for its customer, and either one becomes null
            // if no row matches.
            var schedules = conn.Table<Schedule>().ToList();
            foreach (var s in schedules)
            {
                s.ContactCustomer = conn.Table<ContactCustomer>().Where(cc => cc.Identifier == s.ContactCustomerIdentifier).FirstOrDefault();
                s.Customer = conn.Table<Customer>().Where(c => c.Identifier == s.CustomerIdentifier).FirstOrDefault();

                // A blank stored string leaves the list null rather than empty. Splitting with
                // StringSplitOptions.None keeps empty entries, for example from "a::::b".
                if (!string.IsNullOrWhiteSpace(s.ServiceOrdersIdentifiers))
                    s.ServiceOrders = s.ServiceOrdersIdentifiers.Split(new string[] { "::" }, StringSplitOptions.None).ToList();

                if (!string.IsNullOrWhiteSpace(s.StandardsIdentifiers))
                    s.Standards = s.StandardsIdentifiers.Split(new string[] { "::" }, StringSplitOptions.None).ToList();
            }

            return schedules;
        }

        public static List<Schedule> GetScheduleByDate(SQLiteConnection conn, DateTime beginDate, DateTime endDate)
        {
            // Removed schedules are dropped in the query. The date test below then runs in memory.
            var schedules = conn.Table<Schedule>().Where(s => !s.Removed).ToList();
            // Only the calendar day is compared. A schedule qualifies when it starts on or after
            // the first day and ends on or before the last day, so one starting late on the first
            // day is included whatever its time.
            schedules = schedules.Where(s => s.BeginDate.Date >= beginDate.Date && s.EndDate.Date <= endDate.Date).ToList();
            foreach (var s in schedules)
            {
                s.ContactCustomer = conn.Table<ContactCustomer>().Where(cc => cc.Identifier == s.ContactCustomerIdentifier).FirstOrDefault();
                s.Customer = conn.Table<Customer>().Where(c => c.Identifier == s.CustomerIdentifier).FirstOrDefault();

                if (!string.IsNullOrWhiteSpace(s.ServiceOrdersIdentifiers))
                    s.ServiceOrders = s.ServiceOrdersIdentifiers.Split(new string[] { "::" }, StringSplitOptions.None).ToList();

                if (!string.IsNullOrWhiteSpace(s.StandardsIdentifiers))
                    s.Standards = s.StandardsIdentifiers.Split(new string[] { "::" }, StringSplitOptions.None).ToList();
            }

            return schedules;
        }

        internal void SaveSchedule(SQLiteConnection conn)
        {
            // The contact and customer are written before the schedule, so their identifiers are
            // known when they are copied below.
            conn.InsertOrReplace(this.ContactCustomer);
            if (this.Customer != null)
                this.Customer.UnitId = App.CurrentUser.UnitId;
            conn.InsertOrReplace(this.Customer);
            this.CustomerIdentifier = this.Customer != null ? this.Customer.Identifier : "";
            this.ContactCustomerIdentifier = this.ContactCustomer != null ? this.ContactCustomer.Identifier : "";
            // Joins the lists with the same "::" separator that the readers split on, so they
            // round-trip.
            this.ServiceOrdersIdentifiers = this.ServiceOrders.Concat(so => so, "::");
            this.StandardsIdentifiers = this.Standards.Concat(st => st, "::");
            // Identifier is set from the numeric Id just before the row is written.
            this.Identifier = this.Id.ToString();
            conn.InsertOrReplace(this);
        }
    }
}
