using DormeTo.Coletor.Db;
using DormeTo.Coletor.iOS.CustomRenderers;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(DbConfig))]

namespace DormeTo.Coletor.iOS.CustomRenderers
{
    /// <summary>
    /// The folder of database.db3 on iOS: the app's own data folder (in Library), which the user
    /// does not see.
    /// </summary>
    public class DbConfig : IDbConfig
    {
        public string DBPath => FileSystem.AppDataDirectory;
    }
}
