/*
 * Checks once for a newer store version when the service orders screen initializes. This happens
 * only if a connection exists and App.CheckVersion is set, and the user is offered the store page.
 * The flag is cleared in finally, so a failed check is not retried.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.Views;
using DormeTo.Coletor.Services;
using Xamarin.Forms;
using ZXing;
using static DormeTo.Coletor.Helpers.Functions;
using Plugin.LatestVersion;

namespace DormeTo.Coletor.ViewModels
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class ServiceOrdersViewModel : BaseViewModel
    {
        public ServiceOrdersViewModel()
        {

        }

        /// <summary>
        /// Errors from the version lookup or the store launch are logged to App Center Crashes and
        /// swallowed.
        /// </summary>
        public override async Task InitializeAsync()
        {
            try
            {
                if (Util.IsConnected())
                {
                    if (App.CheckVersion)
                    {
                        var latestVersion = await CrossLatestVersion.Current.IsUsingLatestVersion();

                        if (!latestVersion)
                        { 
                            if (await Application.Current.MainPage.DisplayAlert(AppResources.MsgNewVersion, AppResources.MsgNewVersionDesciption, AppResources.ActionUpdate, AppResources.ActionNotNow))
                            {
                                await CrossLatestVersion.Current.OpenAppInStore();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            finally
            {
                App.CheckVersion = false;
            }
        }
    }
}
