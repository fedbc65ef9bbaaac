using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DormeTo.Coletor.Model;
using SQLite;
using Xamarin.Forms;

namespace DormeTo.Coletor.Db
{
    /// <summary>
    /// The local database, database.db3 in the platform's IDbConfig.DBPath. The first connection to
    /// a file creates the table of every [Table] class, the link table that only raw SQL uses, and
    /// the one Configuration row. Disposing the Database closes its connection.
    /// </summary>
    public class Database : IDisposable
    {
        private static readonly object _schemaLock = new object();
        private static string _schemaPath;

        private SQLiteConnection _connection;

        public SQLiteConnection GetConnection()
        {
            if (_connection == null)
            {
                var path = Path.Combine(DependencyService.Get<IDbConfig>().DBPath, "database.db3");
                _connection = new SQLiteConnection(path);
                lock (_schemaLock)
                {
                    if (_schemaPath != path)
                    {
                        CreateSchema(_connection);
                        _schemaPath = path;
                    }
                }
            }
            return _connection;
        }

        public Configuration GetConfiguration()
        {
            return GetConnection().Table<Configuration>().FirstOrDefault();
        }

        public void Dispose()
        {
            _connection?.Dispose();
        }

        private static void CreateSchema(SQLiteConnection conn)
        {
            foreach (var type in typeof(Database).Assembly.GetTypes().Where(t => t.GetCustomAttribute<TableAttribute>(false) != null))
            {
                conn.CreateTable(type);
            }

            conn.Execute("create table if not exists aditional_fields_inst_types (InstrumentTypeIdentifier varchar, AditionalFieldIdentifier varchar)");

            if (conn.Table<Configuration>().Count() == 0)
            {
                conn.Insert(new Configuration { Id = 1, DbVersion = EDbVersion.V1 });
            }
        }
    }
}
