/*
 * Keeps device-level settings and one environment setup in Xamarin.Essentials Preferences, each
 * stored under its property name. Settings reads and writes the store directly on every property
 * access and holds no values in memory. EnviromentPreferences keeps twelve decimal readings and
 * three identifiers in memory. It loads them from the store when constructed, writes them back on
 * SetEnviromentPreferences and deletes them on ClearEnviromentPreferences, which then reloads so
 * memory matches the now-empty store. Both classes share the default Preferences store, so all
 * their property names must stay distinct, and renaming a property moves its key and leaves
 * earlier saved data unread.
 */
using System;
using Xamarin.Forms;
using Xamarin.Essentials;
using Microsoft.AppCenter.Crashes;

namespace DormeTo.Coletor.Helpers
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Null until a value has been set, because the read passes null as the default.
        /// </summary>
        public static string DeviceId
        {
            get
            {
                return Preferences.Get(nameof(DeviceId), null);
            }
            set
            {
                Preferences.Set(nameof(DeviceId), value);
            }
        }

        /// <summary>
        /// Reads false on a device where the flag was never written.
        /// </summary>
        public static bool NeedFrequencyCalibration
        {
            get
            {
                return Preferences.Get(nameof(NeedFrequencyCalibration), false);
            }
            set
            {
                Preferences.Set(nameof(NeedFrequencyCalibration), value);
            }
        }

        /// <summary>
        /// The server's base address; on this machine it defaults to the local stub server.
        /// </summary>
        public static string ApiUrl
        {
            get
            {
                // Until something sets ApiUrl, this fixed local address is returned. The default
                // is never written to the store.
                return Preferences.Get(nameof(ApiUrl), "http://127.0.0.1:5080/");
            }
            set
            {
                Preferences.Set(nameof(ApiUrl), value);
            }
        }
    }

    /// <summary>
    /// Helper para preferencias do setup de ambiente.
    /// </summary>
    public class EnviromentPreferences
    {
        /// <summary>
        /// The constructor loads straight from the store, so every new instance starts with the
        /// last saved values rather than zeros.
        /// </summary>
        public EnviromentPreferences() { GetEnviromentPreferences(); }

        #region Properties

        /// <summary>
        /// The twelve readings are held as decimal but stored as strings, because Preferences has
        /// no decimal overload; zero is also the value a missing key loads as.
        /// </summary>
        public decimal HumidityInitial { get; set; } = 0;
        public decimal MiddleHumidity { get; set; } = 0;
        public decimal HumidityFinal { get; set; } = 0;
        public decimal HumidityVariation { get; set; } = 0;

        public decimal PressureInitial { get; set; } = 0;
        public decimal MiddlePressure { get; set; } = 0;
        public decimal PressureFinal { get; set; } = 0;
        public decimal PressureVariation { get; set; } = 0;

        public decimal TemperatureInitial { get; set; } = 0;
        public decimal MiddleTemperature { get; set; } = 0;
        public decimal TemperatureFinal { get; set; } = 0;
        public decimal TemperatureVariation { get; set; } = 0;

        /// <summary>
        /// These start as null but come back as empty strings after any load. HasPreferences tests
        /// IsNullOrWhiteSpace, so it treats both the same.
        /// </summary>
        public string TemperatureStandardIdentifier { get; set; } = null;
        public string HumidityStandardIdentifier { get; set; } = null;
        public string PressureStandardIdentifier { get; set; } = null;

        #region Aux

        /// <summary>
        /// True as soon as any one of the twelve readings is non-zero or any identifier has
        /// non-blank text. After ClearEnviromentPreferences every reading is 0 and every identifier
        /// empty, so this reads false.
        /// </summary>
        public bool HasPreferences
        {
            get
            {
                return HumidityInitial != 0 || HumidityVariation != 0 || HumidityFinal != 0 || MiddleHumidity != 0 ||
                       PressureInitial != 0 || PressureVariation != 0 || PressureFinal != 0 || MiddlePressure != 0 ||
                       TemperatureInitial != 0 || TemperatureVariation != 0 || TemperatureFinal != 0 || MiddleTemperature != 0 ||
                       !string.IsNullOrWhiteSpace(TemperatureStandardIdentifier) || !string.IsNullOrWhiteSpace(PressureStandardIdentifier) || !string.IsNullOrWhiteSpace(HumidityStandardIdentifier);
            }
        }

        #endregion

        /// <summary>
        /// Salva as preferências do ambiente.
        /// </summary>
        /// <returns><c>true</c>, caso seja salvo, <c>false</c> caso ocorra algum erro.</returns>
        public bool SetEnviromentPreferences()
        {
            // The keys are written one by one, so an exception partway leaves the earlier keys
            // updated and the later ones holding their old values, and the method then returns
            // false.
            try
            {
                // The invariant culture keeps the decimal separator fixed whatever the device
                // language. For example, 23.5 is stored as "23.5" and not "23,5", and the loader
                // parses it back with the same culture.
                Preferences.Set(nameof(HumidityInitial), Convert.ToString(HumidityInitial, System.Globalization.CultureInfo.InvariantCulture));
                Preferences.Set(nameof(MiddleHumidity), Convert.ToString(MiddleHumidity, System.Globalization.CultureInfo.InvariantCulture));
                Preferences.Set(nameof(HumidityFinal), Convert.ToString(HumidityFinal, System.Globalization.CultureInfo.InvariantCulture));
                Preferences.Set(nameof(HumidityVariation), Convert.ToString(HumidityVariation, System.Globalization.CultureInfo.InvariantCulture));

                Preferences.Set(nameof(PressureInitial), Convert.ToString(PressureInitial, System.Globalization.CultureInfo.InvariantCulture));
                Preferences.Set(nameof(MiddlePressure), Convert.ToString(MiddlePressure, System.Globalization.CultureInfo.InvariantCulture));
                Preferences.Set(nameof(PressureFinal), Convert.ToString(PressureFinal, System.Globalization.CultureInfo.InvariantCulture));
                Preferences.Set(nameof(PressureVariation), Convert.ToString(PressureVariation, System.Globalization.CultureInfo.InvariantCulture));

                Preferences.Set(nameof(TemperatureInitial), Convert.ToString(TemperatureInitial, System.Globalization.CultureInfo.InvariantCulture));
                Preferences.Set(nameof(MiddleTemperature), Convert.ToString(MiddleTemperature, System.Globalization.CultureInfo.InvariantCulture));
                Preferences.Set(nameof(TemperatureFinal), Convert.ToString(TemperatureFinal, System.Globalization.CultureInfo.InvariantCulture));
                Preferences.Set(nameof(TemperatureVariation), Convert.ToString(TemperatureVariation, System.Globalization.CultureInfo.InvariantCulture));

                // The identifiers are stored as given, without conversion.
                Preferences.Set(nameof(HumidityStandardIdentifier), HumidityStandardIdentifier);
                Preferences.Set(nameof(PressureStandardIdentifier), PressureStandardIdentifier);
                Preferences.Set(nameof(TemperatureStandardIdentifier), TemperatureStandardIdentifier);

                return true;
            }
            catch (Exception ex)
            {
                // A failure is reported to App Center as a handled error instead of being thrown
                // to the caller.
                Crashes.TrackError(ex);
                return false;
            }
        }

        /// <summary>
        /// Carrega as preferências do ambiente.
        /// </summary>
        public void GetEnviromentPreferences()
        {
            // Each missing key falls back to the string "0", so a fresh device loads every reading
            // as zero.
            try
            {
                // If a stored string does not parse as a decimal, the FormatException is caught
                // below. Properties assigned before it keep their newly loaded values, and the
                // rest keep whatever they held before.
                HumidityInitial = Convert.ToDecimal(Preferences.Get(nameof(HumidityInitial), Convert.ToString(0, System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
                MiddleHumidity = Convert.ToDecimal(Preferences.Get(nameof(MiddleHumidity), Convert.ToString(0, System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
                HumidityFinal = Convert.ToDecimal(Preferences.Get(nameof(HumidityFinal), Convert.ToString(0, System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
                HumidityVariation = Convert.ToDecimal(Preferences.Get(nameof(HumidityVariation), Convert.ToString(0, System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);

                PressureInitial = Convert.ToDecimal(Preferences.Get(nameof(PressureInitial), Convert.ToString(0, System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
                MiddlePressure = Convert.ToDecimal(Preferences.Get(nameof(MiddlePressure), Convert.ToString(0, System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
                PressureFinal = Convert.ToDecimal(Preferences.Get(nameof(PressureFinal), Convert.ToString(0, System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
                PressureVariation = Convert.ToDecimal(Preferences.Get(nameof(PressureVariation), Convert.ToString(0, System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);

                TemperatureInitial = Convert.ToDecimal(Preferences.Get(nameof(TemperatureInitial), Convert.ToString(0, System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
                MiddleTemperature = Convert.ToDecimal(Preferences.Get(nameof(MiddleTemperature), Convert.ToString(0, System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
                TemperatureFinal = Convert.ToDecimal(Preferences.Get(nameof(TemperatureFinal), Convert.ToString(0, System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
                TemperatureVariation = Convert.ToDecimal(Preferences.Get(nameof(TemperatureVariation), Convert.ToString(0, System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);

                // A missing identifier loads as an empty string, not null.
                TemperatureStandardIdentifier = Preferences.Get(nameof(TemperatureStandardIdentifier), string.Empty);
                PressureStandardIdentifier = Preferences.Get(nameof(PressureStandardIdentifier), string.Empty);
                HumidityStandardIdentifier = Preferences.Get(nameof(HumidityStandardIdentifier), string.Empty);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Limpa as preferencias de ambiente.
        /// </summary>
        /// <returns>Cso as preferências de ambiente sejam limpas <c>true</c>; caso ocorra algum erro <c>false</c>.</returns>
        public bool ClearEnviromentPreferences()
        {
            // The keys are removed one at a time, so a failure partway leaves some keys in the
            // store.
            try
            {
                Preferences.Remove(nameof(HumidityInitial));
                Preferences.Remove(nameof(MiddleHumidity));
                Preferences.Remove(nameof(HumidityFinal));
                Preferences.Remove(nameof(HumidityVariation));

                Preferences.Remove(nameof(PressureInitial));
                Preferences.Remove(nameof(MiddlePressure));
                Preferences.Remove(nameof(PressureFinal));
                Preferences.Remove(nameof(PressureVariation));

                Preferences.Remove(nameof(TemperatureInitial));
                Preferences.Remove(nameof(MiddleTemperature));
                Preferences.Remove(nameof(TemperatureFinal));
                Preferences.Remove(nameof(TemperatureVariation));

                Preferences.Remove(nameof(HumidityStandardIdentifier));
                Preferences.Remove(nameof(PressureStandardIdentifier));
                Preferences.Remove(nameof(TemperatureStandardIdentifier));

                // Reloading after the removals resets the in-memory properties to their defaults
                // of 0 and empty strings. Without it the object would keep the old values and
                // HasPreferences would still read true.
                GetEnviromentPreferences();

                return true;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return false;
            }
        }

        #endregion

    }
}
