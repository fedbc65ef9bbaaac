/*
 * Maps the cities table and loads every city with its State attached.
 */
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace DormeTo.Coletor.Model
{
    [Table(@"cities")]
    [Preserve(AllMembers = true)]
    public class City : Base
    {
        public string Name { get; set; } // Nome

        public int? IBGECode { get; set; } // Cod IBGE

        [Ignore]
        public State State { get; set; } // Estado

        public string StateIdentifier { get; set; }

        /// <summary>
        /// Loads states through State.GetStates and matches each city by StateIdentifier. A city
        /// with no matching state keeps State null.
        /// </summary>
        public static List<City> GetCities(SQLiteConnection conn)
        {
            List<State> states = State.GetStates(conn);

            List<City> cities = conn.Table<City>().ToList();

            foreach (var item in cities)
                item.State = states.FirstOrDefault(s => s.Identifier == item.StateIdentifier);

            return cities;
        }
    }
}
