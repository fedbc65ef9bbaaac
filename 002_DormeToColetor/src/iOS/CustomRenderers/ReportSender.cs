using System;
using System.IO;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.iOS.CustomRenderers;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(ReportSender))]

namespace DormeTo.Coletor.iOS.CustomRenderers
{
    /// <summary>
    /// iOS side of the error report and of the backup restore, as the Android one; both work on
    /// database.db3 in DbConfig.DBPath.
    /// </summary>
    public class ReportSender : IReportSender
    {
        /// <summary>
        /// Opens the e-mail composer with the message and a copy of the database, taken into the
        /// cache folder. Failures go to Crashes.
        /// </summary>
        public async void SendReport(string message)
        {
            try
            {
                var cacheFileName = Path.Combine(FileSystem.CacheDirectory, "database.db3");
                File.Copy(Path.Combine(new DbConfig().DBPath, "database.db3"), cacheFileName, true);

                var email = new EmailMessage("Relatorio de erro do Coletor", message, "reports@collector.example");
                email.Attachments.Add(new EmailAttachment(cacheFileName, "application/octet-stream"));

                await Email.ComposeAsync(email);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Restores the backup copy import/database.db3 from the app's Documents folder (where the
        /// Files app or a Finder copy can put it) over the database. Without such a copy nothing
        /// changes.
        /// </summary>
        public void ImportDatabase()
        {
            var backup = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "import", "database.db3");
            if (File.Exists(backup))
                File.Copy(backup, Path.Combine(new DbConfig().DBPath, "database.db3"), true);
        }
    }
}
