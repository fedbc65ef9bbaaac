/*
 * SQLite-mapped settings row holding login and last-sync timestamps plus the database schema
 * version.
 */
using System;
using SQLite;

namespace DormeTo.Coletor.Model
{
    [Table("configurations")]
    [Preserve(AllMembers = true)]
    public class Configuration
    {
        [PrimaryKey]
        public int Id { get; set; }
        /// <summary>
        /// Nullable, so a row can exist before any login or sync has happened.
        /// </summary>
        public DateTime? LoginDate { get; set; }
        public DateTime? LastSync { get; set; }
        public EDbVersion DbVersion { get; set; }
    }
}
