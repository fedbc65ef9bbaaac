/*
 * Maps neighborhoods to neighborhoods, each linked to a city by identifier. GetNeighborhoods loads
 * them with their City filled in.
 */
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace DormeTo.Coletor.Model
{
    [Table("neighborhoods")]
    [Preserve(AllMembers = true)]
    public class Neighborhood : Base
    {
        public string Name { get; set; }

        public string Description { get; set; }

        [Ignore]
        public City City { get; set; }

        public string CityIdentifier { get; set; }

        public static List<Neighborhood> GetNeighborhoods(SQLiteConnection conn)
        {
            // Cities are loaded once and matched in memory. A neighborhood whose identifier
            // matches no city keeps City null. No Removed filter is applied.
            var cities = City.GetCities(conn);
            var neighborhoods = conn.Table<Neighborhood>().ToList();
            foreach (var neighborhood in neighborhoods)
                neighborhood.City = cities.FirstOrDefault(s => s.Identifier == neighborhood.CityIdentifier);

            return neighborhoods;
        }
    }
}
