/*
 * Adds to ServiceOrder its server codes, its dates kept as strings, and links to the employee and
 * collections that stay in memory only.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace DormeTo.Coletor.Model
{
    public partial class ServiceOrder
    {
        public long Id { get; set; }
        public long CodeEmployee { get; set; }
        public long CodeCustomer { get; set; }
        public String PreconizedStartDate { get; set; }
        public String PreconizedEndDate { get; set; }
        public String ExpirationDate { get; set; }
        [Ignore]
        public Employee Employee { get; set; }

        [Ignore]
        public List<Collection> Collections { get; set; }

        public string CodeDescription { get; set; }

        public string GpsDate { get; set; }

        public string ProcessDate { get; set; }
        public bool MultipleSelection { get; set; }


        /// <summary>
        /// Neither stored nor serialized; recomputed on each read. A null or empty ExpirationDate
        /// gives an empty string. Otherwise the text is read by DateTime.Parse with the current
        /// culture, which throws on text it cannot read, and then written back as day/month/year.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public string ExpirationDateFormated
        {
            get
            {
                return String.IsNullOrEmpty(ExpirationDate) ? String.Empty : DateTime.Parse(ExpirationDate).ToString("dd/MM/yyyy");
            }
        }
    }
}
