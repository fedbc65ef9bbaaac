using SQLite;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;

namespace DormeTo.Coletor.Model
{
    public class Instrument
    {
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }
        /// <summary>
        /// A new GUID per instance; the sample page matches instruments against this value in its
        /// edit button parameter.
        /// </summary>
        public string Identifier { get; set; } = Guid.NewGuid().ToString();
        [Ignore]
        public List<Equipment> Equipments { get; set; }
        /// <summary>
        /// Not stored and not serialized; set in memory only.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public long OrderId { get; set; }
        [Ignore]
        public ServiceOrder ServiceOrder { get; set; }
        public long Code { get; set; }
        public long CodeEquipment { get; set; }

        /// <summary>
        /// Starts at 1 and is not persisted, so it resets on every load.
        /// </summary>
        [Ignore]
        public int CurrentNumber { get; set; } = 1;

        public int RepetitionNumber { get; set; }

        [Ignore]
        public List<Collection> Collections { get; set; }
        public string Description { get; set; }
        public bool IsCanceled { get; set; } = false;
        public bool IsConcluded { get; set; } = false;

        [Ignore]
        public Question Question { get; set; }

        [Ignore]
        public string CodeFormated
        {
            // Description wins when it has visible text; otherwise the code padded to 10 digits,
            // e.g. 7 becomes "0000000007".
            get
            {
                string retorno;
                if (!string.IsNullOrWhiteSpace(Description))
                {
                    retorno = Description;
                }
                else
                {
                    retorno = Code.ToString().PadLeft(10, '0');
                }
                return retorno;
            }
        }
        [Ignore]
        public Keywords Keywords { get; set; }

    }
}
