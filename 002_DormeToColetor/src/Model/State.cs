/*
 * Maps the states table and reads back all of its rows, with no filter or sort, as the list of
 * states.
 */
using DormeTo.Coletor.Helpers;
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace DormeTo.Coletor.Model
{
    [Table("states"), Preserve(AllMembers = true)]
    public class State : Base
    {
        public string Name { get; set; }
        public string Acronym { get; set; }
        public int IBGECode { get; set; }
        public static List<State> GetStates(SQLiteConnection conn)
        {
            return conn.Table<State>().ToList();
        }
    }
}
