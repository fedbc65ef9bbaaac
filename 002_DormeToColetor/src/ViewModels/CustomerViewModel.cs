/*
 * Shows one customer read from the local database by identifier and offers two actions: calling
 * the customer's phone, and opening transit directions in the platform's maps app from the device
 * position to the customer's address.
 */
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using System;
using DormeTo.Coletor.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.Windows.Input;
using Plugin.Geolocator;
using Xamarin.Essentials;

namespace DormeTo.Coletor.ViewModels
{
    [Preserve(AllMembers = true)]
    public class CustomerViewModel : BaseViewModel
    {
        public Customer Customer { get; private set; }
        public ICommand NavigateCommand { get; private set; }
        public ICommand MakeCallCommand { get; private set; }

        public CustomerViewModel(string identifier)
        {
            using (var db = new Database().GetConnection())
            {
                Customer = Customer.GetCustomerByIdentifier(db, identifier);
            }

            NavigateCommand = new Command<object>(ExecuteNavigateCommand);
            MakeCallCommand = new Command(ExecuteMakeCallCommand);
        }

        /// <summary>
        /// Only a null phone is refused; an empty string still launches a bare "tel:" link.
        /// </summary>
        public async void ExecuteMakeCallCommand()
        {
            if(this.Customer.Phone != null)
                await Launcher.OpenAsync(new Uri("tel:" + Customer.Phone));
            else
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.NoPhoneError, AppResources.Close);

        }

        /// <summary>
        /// A sender that is not a string becomes null, which gives "tel:" with no number.
        /// </summary>
        private void Page_SelectionIndexChanged(object sender, EventArgs e)
        {
            CallNumber(sender as string);
        }

        public void CallNumber(string phoneNumber)
        {
            // The launch task is not awaited, so this returns before the dialer opens.
            Launcher.OpenAsync(new Uri($"tel:{phoneNumber}"));          
        }

        private async void ExecuteNavigateCommand(object obj)
        {
            // Navigation is refused only when address, city and state are all blank; any one part
            // is enough to build a destination.
            if (string.IsNullOrWhiteSpace(Customer.Address) && string.IsNullOrWhiteSpace(Customer.City) && string.IsNullOrWhiteSpace(Customer.State))
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.NoAddressError, AppResources.Close);

                return;
            }

            var locator = CrossGeolocator.Current;
            // Asks the geolocator for roughly 50 metre accuracy.
            locator.DesiredAccuracy = 50;

            Plugin.Geolocator.Abstractions.Position position = null;

            try
            {
                // Waits at most ten seconds; a timeout or any other failure leaves position null
                // and saddr empty in the link.
                position = await locator.GetPositionAsync(TimeSpan.FromSeconds(10));
            }
            catch { position = null; }

            // Cultures with a decimal comma would print -23,55; replacing it gives -23.55, so the
            // comma between latitude and longitude stays the only one.
            var currentLocation = position == null ? "" : $"{position.Latitude.ToString().Replace(',', '.')},{position.Longitude.ToString().Replace(',', '.')}";

            // Parts are escaped for the link and joined with ",+" as in "Main%20St,+Springfield,+IL";
            // blank parts still leave their separators.
            var destination = $"{Uri.EscapeDataString(Customer.Address ?? "")},+{Uri.EscapeDataString(Customer.City ?? "")},+{Uri.EscapeDataString(Customer.State ?? "")}";

            Uri go;

            // iOS gets an Apple Maps link and every other platform a Google Maps link, both with
            // the same saddr, daddr and mode values.
            if (Device.RuntimePlatform == Device.iOS)
            {
                go = new Uri($"http://maps.apple.com/?saddr={currentLocation}&daddr={destination}&directionsmode=transit");
            }
            else
            {
                go = new Uri($"http://maps.google.com/maps?saddr={currentLocation}&daddr={destination}&directionsmode=transit");
            }
            await Launcher.OpenAsync(go);
        }
    }
}
