/*
 * Adds to Instrument its server codes, description, repetition count and concluded and canceled
 * flags as stored columns. It also adds links to its equipments, service order, question and
 * keywords, which stay in memory only.
 */
using SQLite;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;

namespace DormeTo.Coletor.Model
{
    public partial class Instrument
    {
        public long Id { get; set; }
        [Ignore]
        public List<Equipment> Equipments { get; set; }
        /// <summary>
        /// OrderId is kept out of both the JSON and the database.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public long OrderId { get; set; }
        [Ignore]
        public ServiceOrder ServiceOrder { get; set; }
        public long CodeEquipment { get; set; }

        /// <summary>
        /// Not stored, so it goes back to 1 whenever an instrument is built or reloaded.
        /// </summary>
        [Ignore]
        public int CurrentNumber { get; set; } = 1;

        public int RepetitionNumber { get; set; }

        public string Description { get; set; }
        public bool IsCanceled { get; set; } = false;
        public bool IsConcluded { get; set; } = false;

        [Ignore]
        public Question Question { get; set; }

        [Ignore]
        public Keywords Keywords { get; set; }

    }
}
