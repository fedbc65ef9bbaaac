using DormeTo.Coletor.Db;
using DormeTo.Coletor.iOS.CustomRenderers;

[assembly: Xamarin.Forms.Dependency(typeof(DbConfig))]

namespace DormeTo.Coletor.iOS.CustomRenderers
{
    /// <summary>
    /// The folder of database.db3 on iOS: the app's own Library folder, which is backed up and not
    /// shown to the user.
    /// </summary>
    public class DbConfig : IDbConfig
    {
        public string DBPath => System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "..", "Library");
    }
}
