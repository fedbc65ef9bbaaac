using DormeTo.Coletor.Db;
using DormeTo.Coletor.Droid.CustomRenderers;

[assembly: Xamarin.Forms.Dependency(typeof(DbConfig))]

namespace DormeTo.Coletor.Droid.CustomRenderers
{
    /// <summary>
    /// The folder of database.db3 on Android: the app's private files folder.
    /// </summary>
    public class DbConfig : IDbConfig
    {
        public string DBPath => System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
    }
}
