using System;
using System.IO;
using DormeTo.Coletor.Droid.CustomRenderers;
using DormeTo.Coletor.Helpers;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(ReportSender))]

namespace DormeTo.Coletor.Droid.CustomRenderers
{
    /// <summary>
    /// Android side of the error report (ReportErrorViewModel) and of the backup restore
    /// (LoginViewModel.RecoveryBackupCommand); both work on database.db3 in DbConfig.DBPath.
    /// </summary>
    public class ReportSender : IReportSender
    {
        /// <summary>
        /// Opens the e-mail composer with the message and a copy of the database, taken into the
        /// cache folder so that the mail app can be given it. Failures go to Crashes.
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
        /// Restores the backup copy import/database.db3 from the app's external files folder
        /// (Android/data/&lt;package&gt;/files, where a USB copy or adb push can put it) over
        /// the database. Without such a copy nothing changes.
        /// </summary>
        public void ImportDatabase()
        {
            var backup = Path.Combine(Android.App.Application.Context.GetExternalFilesDir(null).AbsolutePath, "import", "database.db3");
            if (File.Exists(backup))
                File.Copy(backup, Path.Combine(new DbConfig().DBPath, "database.db3"), true);
        }
    }
}
