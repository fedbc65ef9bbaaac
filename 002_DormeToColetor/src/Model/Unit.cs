/*
 * Maps rows of the "units" SQLite table to Unit records and offers static lookups by CNPJ, by
 * primary key or by domain, each run on a connection the caller supplies. Each record holds the
 * unit's identity, three color strings, feature flags and collection-code settings.
 */
using SQLite;
using System;
using System.Linq;

namespace DormeTo.Coletor.Model
{
    [Table("units")]
    [Preserve(AllMembers = true)]
    public class Unit
    {
        /// <summary>
        /// SQLite assigns Id on insert, so a new Unit keeps 0 until it is saved.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id 
        { 
            get; 
            set; 
        }

        public string Cnpj
        { 
            get; 
            set; 
        }
        
        public string Name
        { 
            get; 
            set; 
        }
        
        public string CorporateName
        { 
            get; 
            set; 
        }

        public string ColorSMC
        { 
            get; 
            set; 
        }
        
        public string ColorSMP
        { 
            get; 
            set; 
        }
        
        public string ColorReference
        { 
            get; 
            set; 
        }
        
        public string Domain
        { 
            get; 
            set; 
        }
        
        public bool HasCalibration 
        { 
            get; 
            set; 
        }
        
        public bool HasAssay 
        { 
            get; 
            set; 
        }
        
        public bool PreserveCollectionCode 
        { 
            get; 
            set; 
        }

        public string CollectionCodeFormat 
        { 
            get; 
            set; 
        }
        
        /// <summary>
        /// Nullable, so a unit can be stored with no device code at all.
        /// </summary>
        public int? DeviceCode 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Returns null when no row matches, and only the first row if several share the CNPJ.
        /// </summary>
        public static Unit GetUnit(SQLiteConnection conn, string cnpj) 
            => conn.Table<Unit>().FirstOrDefault(u => u.Cnpj == cnpj);
        /// <summary>
        /// Looks the row up by primary key; unlike the CNPJ lookup, sqlite-net's Get does not
        /// return null for a missing id.
        /// </summary>
        public static Unit GetUnit(SQLiteConnection conn, int id) 
            => conn.Get<Unit>(id);
        /// <summary>
        /// Both sides are lowercased, so "Example.Org" finds a row stored as "example.org".
        /// </summary>
        public static Unit GetUnitByDomain(SQLiteConnection conn, string domain) 
            => conn.Table<Unit>().FirstOrDefault(u => u.Domain.ToLower() == domain.ToLower());
    }
}
