/*
 * Backs the environment preferences screen, where a temperature, a humidity and a pressure
 * standard band are each chosen or cleared. Preferences holds the chosen bands only as
 * identifiers, and GetStandarts turns those identifiers into StandardBand objects read from the
 * local database. Choosing a band pushes a selection page with the key "Temperature", "Humidity"
 * or "Pressure". The chosen band comes back through MessagingCenter under the same key and is
 * applied by the matching Set*Standard method. Subscriptions are made in the constructor and
 * removed only through UnsubscribeEvents; SaveCommand stores the preferences and leaves the page.
 */
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.Views.CollectionData;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DormeTo.Coletor.ViewModels
{
    [Preserve(AllMembers = true)]
    public class EnvironmentPreferencesViewModel : BaseViewModel
    {
        private EnviromentPreferences _preferences;
        /// <summary>
        /// Becomes true only in SetPreferences, just before the page is popped; nothing in this
        /// class sets it back to false.
        /// </summary>
        public bool isSave;
        private StandardBand temperatureStandard;
        private StandardBand humidityStandard;
        private StandardBand pressureStandard;

        public EnviromentPreferences Preferences
        {
            get => _preferences;
            set => SetProperty(ref _preferences, value);
        }
      
        /// <summary>
        /// Each band setter also raises a change for its *Formated property. Those properties have
        /// no backing field, so bindings to them would not refresh otherwise.
        /// </summary>
        public StandardBand TemperatureStandard
        {
            get => temperatureStandard;
            set
            {
                SetProperty(ref temperatureStandard, value);
                OnPropertyChanged(nameof(TemperatureStandardFormated));
            }
        }

        public string TemperatureStandardFormated
        {
            // Yields null when no band is chosen or the band has no Standard, so the view shows
            // nothing instead of failing.
            get => TemperatureStandard?.Standard?.CodeFormated;
        }

        public StandardBand HumidityStandard
        {
            get => humidityStandard;
            set
            {
                SetProperty(ref humidityStandard, value);
                OnPropertyChanged(nameof(HumidityStandardFormated));
            }
        }

        public string HumidityStandardFormated
        {
            get => HumidityStandard?.Standard?.CodeFormated;
        }

        public StandardBand PressureStandard
        {
            get => pressureStandard;
            set
            {
                SetProperty(ref pressureStandard, value);
                OnPropertyChanged(nameof(PressureStandardFormated));
            }
        }

        public string PressureStandardFormated
        {
            get => PressureStandard?.Standard?.CodeFormated;
        }
        
        public ICommand SaveCommand { get; set; }

        public ICommand ResetCommand { get; set; }

        public ICommand TemperatureStandardCommand { get; set; }

        public ICommand HumidityStandardCommand { get; set; }

        public ICommand PressureStandardCommand { get; set; }

        public ICommand RemoveTemperatureStandardCommand { get; set; }

        public ICommand RemoveHumidityStandardCommand { get; set; }

        public ICommand RemovePressureStandardCommand { get; set; }

        /// <summary>
        /// Commands are created before SubscribeEvents and GetStandarts run. The initial bands
        /// therefore come from whatever identifiers a new EnviromentPreferences object holds.
        /// </summary>
        public EnvironmentPreferencesViewModel()
        {
            Preferences = new EnviromentPreferences();

            SaveCommand = new Command(() => { SetPreferences(); });
            ResetCommand = new Command(ResetExecute);
            
            TemperatureStandardCommand = new Command(ExecuteTemperatureStandardCommand);
            HumidityStandardCommand = new Command(ExecuteHumidityStandardCommand);
            PressureStandardCommand = new Command(ExecutePressureStandardCommand);
            
            RemoveTemperatureStandardCommand = new Command(ExecuteRemoveTemperatureStandardCommand);
            RemoveHumidityStandardCommand = new Command(ExecuteRemoveHumidityStandardCommand);
            RemovePressureStandardCommand = new Command(ExecuteRemovePressureStandardCommand);

            SubscribeEvents();
            GetStandarts();
        }

        /// <summary>
        /// Each key is both the message name and the argument passed to
        /// SelectEnvironmentStandardsPage. A band sent under that key by
        /// SelectEnvironmentStandardsViewModel ends up in the matching Set*Standard method.
        /// </summary>
        public void SubscribeEvents()
        {
            MessagingCenter.Subscribe<SelectEnvironmentStandardsViewModel, StandardBand>(this, "Temperature", (sender, band) =>
            {
                SetTemperatureStandard(band);
            });

            MessagingCenter.Subscribe<SelectEnvironmentStandardsViewModel, StandardBand>(this, "Humidity", (sender, band) =>
            {
                SetHumidityStandard(band);
            });

            MessagingCenter.Subscribe<SelectEnvironmentStandardsViewModel, StandardBand>(this, "Pressure", (sender, band) =>
            {
                SetPressureStandard(band);
            });
        }

        /// <summary>
        /// Must use the same sender type, argument type and keys as SubscribeEvents for the
        /// subscriptions to be removed.
        /// </summary>
        public void UnsubscribeEvents()
        {
            MessagingCenter.Unsubscribe<SelectEnvironmentStandardsViewModel, StandardBand>(this, "Temperature");
            MessagingCenter.Unsubscribe<SelectEnvironmentStandardsViewModel, StandardBand>(this, "Humidity");
            MessagingCenter.Unsubscribe<SelectEnvironmentStandardsViewModel, StandardBand>(this, "Pressure");
        }

        /// <summary>
        /// Each non-empty identifier opens its own short-lived connection to look up its band. A
        /// null or empty identifier sets that band to null without touching the database.
        /// </summary>
        public void GetStandarts()
        {
            if (!string.IsNullOrEmpty(Preferences.HumidityStandardIdentifier))
            {
                using (var conn = new Database().GetConnection())
                {
                    HumidityStandard = StandardBand.GetByIdentifier(conn, Preferences.HumidityStandardIdentifier);
                }
            }
            else
            {
                HumidityStandard = null;
            }

            if (!string.IsNullOrEmpty(Preferences.PressureStandardIdentifier))
            {
                using (var conn = new Database().GetConnection())
                {
                    PressureStandard = StandardBand.GetByIdentifier(conn, Preferences.PressureStandardIdentifier);
                }
            }
            else
            {
                PressureStandard = null;
            }

            if (!string.IsNullOrEmpty(Preferences.TemperatureStandardIdentifier))
            {
                using (var conn = new Database().GetConnection())
                {
                    TemperatureStandard = StandardBand.GetByIdentifier(conn, Preferences.TemperatureStandardIdentifier);
                }
            }
            else
            {
                TemperatureStandard = null;
            }
        }

        /// <summary>
        /// Nothing is saved if the page is left by other means. isSave is set before PopAsync, so
        /// it is already true when the page goes away.
        /// </summary>
        public void SetPreferences()
        {
            Preferences.SetEnviromentPreferences();
            isSave = true;
            App.PopAsync();
        }

        /// <summary>
        /// Does nothing unless HasPreferences is true, and clears only after the user confirms. The
        /// stored preferences are cleared first, then a fresh object replaces Preferences, and
        /// GetStandarts reloads the three bands from it.
        /// </summary>
        private async void ResetExecute()
        {
            if (Preferences.HasPreferences)
            {
                var resp = await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.ClearGlobalAmbientConditionSettings, AppResources.Yes, AppResources.No);

                if (resp)
                {
                    Preferences.ClearEnviromentPreferences();
                    Preferences = new EnviromentPreferences();
                    GetStandarts();
                }
            }
        }

        /// <summary>
        /// On confirmation, both the shown band and its identifier in Preferences are cleared. Only
        /// the in-memory object changes here.
        /// </summary>
        private async void ExecuteRemoveHumidityStandardCommand()
        {
            var result = await Application.Current.MainPage.DisplayAlert(AppResources.Humidity, AppResources.MsgRemoveStandard, AppResources.ActionRemove, AppResources.ActionKeep);

            if (!result)
                return;

            HumidityStandard = null;
            Preferences.HumidityStandardIdentifier = null;
        }

        private async void ExecuteRemoveTemperatureStandardCommand()
        {
            var result = await Application.Current.MainPage.DisplayAlert(AppResources.TemperatureC, AppResources.MsgRemoveStandard, AppResources.ActionRemove, AppResources.ActionKeep);

            if (!result)
                return;

            TemperatureStandard = null;
            Preferences.TemperatureStandardIdentifier = null;
        }

        private async void ExecuteRemovePressureStandardCommand()
        {
            var result = await Application.Current.MainPage.DisplayAlert(AppResources.AtmosphericPressure, AppResources.MsgRemoveStandard, AppResources.ActionRemove, AppResources.ActionKeep);

            if (!result)
                return;

            PressureStandard = null;
            Preferences.PressureStandardIdentifier = null;
        }

        /// <summary>
        /// These public wrappers exist because Command needs a void delegate. Each one awaits the
        /// page push for its kind of band.
        /// </summary>
        public async void ExecuteTemperatureStandardCommand()
        {
            await SelectTemperatureStandard();
        }

        public async void ExecuteHumidityStandardCommand()
        {
            await SelectHumidityStandard();
        }

        public async void ExecutePressureStandardCommand()
        {
            await SelectPressureStandard();
        }

        private async Task SelectTemperatureStandard()
        {
            // "Temperature" must match the key used in SubscribeEvents, or the chosen band never
            // arrives.
            await App.PushAsync(new SelectEnvironmentStandardsPage("Temperature"));
        }

        private async Task SelectHumidityStandard()
        {
            await App.PushAsync(new SelectEnvironmentStandardsPage("Humidity"));
        }

        private async Task SelectPressureStandard()
        {
            await App.PushAsync(new SelectEnvironmentStandardsPage("Pressure"));
        }

        /// <summary>
        /// A null band clears both the shown band and the stored identifier, so a null message
        /// works as a removal. A non-null band sets both together, keeping the two in step.
        /// </summary>
        private void SetTemperatureStandard(StandardBand band)
        {
            if (band != null)
            {
                TemperatureStandard = band;
                Preferences.TemperatureStandardIdentifier = band.Identifier;
            }
            else
            {
                TemperatureStandard = null;
                Preferences.TemperatureStandardIdentifier = null;
            }
        }

        private void SetHumidityStandard(StandardBand band)
        {
            if (band != null)
            {
                HumidityStandard = band;
                Preferences.HumidityStandardIdentifier = band.Identifier;
            }
            else
            {
                HumidityStandard = null;
                Preferences.HumidityStandardIdentifier = null;
            }
        }

        private void SetPressureStandard(StandardBand band)
        {
            if (band != null)
            {
                PressureStandard = band;
                Preferences.PressureStandardIdentifier = band.Identifier;
            }
            else
            {
                PressureStandard = null;
                Preferences.PressureStandardIdentifier = null;
            }
        }
    }
}
