/*
 * Sends an error report built from the user's message. On Android the platform IReportSender sends
 * it. On other platforms an email is composed with the message as the body and a copy of the local
 * database file attached. After a send without exceptions, Message is cleared and the page is
 * popped; caught failures are logged to Crashes and leave the page and text in place.
 */
using Microsoft.AppCenter.Crashes;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DormeTo.Coletor.ViewModels
{
    [Preserve(AllMembers = true)]
    public class ReportErrorViewModel : BaseViewModel
    {
        private string message;
        public string Message { get => message; set => SetProperty(ref message, value, nameof(Message)); }

        public Command SendCommand { get; set; }

        public ReportErrorViewModel()
        {
            SendCommand = new Command(ExecuteSendCommand);
        }

        private async void ExecuteSendCommand()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                // Android hands the whole report to the platform service, with no database copy
                // made here.
                DependencyService.Get<IReportSender>().SendReport(Message);
            }
            else
            {
                try
                {
                    var message = new EmailMessage
                    {
                        Subject = "Relatorio de erro do Coletor",
                        Body = Message,
                        To = Split("reports@collector.example")
                    };

                    // The database file is read whole into memory and written into the cache
                    // directory under the same name, replacing any earlier copy. The attachment
                    // points at that copy.
                    var databaseFile = File.ReadAllBytes(
                        Path.Combine(DependencyService.Get<IDbConfig>().DBPath,
                                     "database.db3"));

                    var cacheFileName = Path.Combine(FileSystem.CacheDirectory, "database.db3");

                    File.WriteAllBytes(cacheFileName, databaseFile);

                    message.Attachments.Add(
                        new EmailAttachment(cacheFileName, "application/octet-stream"));


                    // ComposeAsync opens the device's mail composer. Both catches return before
                    // Message is cleared, so the text is kept for another try.
                    await Xamarin.Essentials.Email.ComposeAsync(message);
                }
                catch (FeatureNotSupportedException fbsEx)
                {
                    Crashes.TrackError(fbsEx);
                    return;
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    return;
                }
            }
            Message = null;
            App.PopAsync();
        }

        /// <summary>
        /// Splits on commas, semicolons and spaces and drops empty entries, so "a, b;c" gives
        /// ["a","b","c"]. Null input returns null.
        /// </summary>
        static List<string> Split(string recipients)
        {
            if (recipients == null)
                return null;

            var items = recipients.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (items == null)
                return null;

            return items.ToList();

        }
    }
}
