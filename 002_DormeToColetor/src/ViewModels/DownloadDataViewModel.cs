/*
 * Pulls one user's configuration from the server and rebuilds the local SQLite copy of it inside a
 * single transaction, then moves the app to the main page or, on any failure, back to the login
 * page. ImportData fetches the schedules and a keyed dictionary of JSON sections, then calls the
 * Import* helpers in a fixed order. ImportUnit runs first because every later helper stamps its
 * rows with the unit's Id, and ImportUsers may swap App.CurrentUser for the server's copy before
 * the remaining steps read it. Most helpers follow one pattern: set Removed=1 on the existing
 * rows, then InsertOrReplace each object the server sent. Rows the server no longer sends
 * therefore stay flagged, and progress text goes to Message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorleLix.Tools;
using Microsoft.AppCenter.Crashes;
using DormeTo.Coletor.Db;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;
using DormeTo.Coletor.Views;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DormeTo.Coletor.ViewModels
{
    /// <summary>
    /// Preserve(AllMembers = true) keeps the linker from stripping members that are reached only
    /// through data binding.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class DownloadDataViewModel : BaseViewModel
    {
        private string _message;
        /// <summary>
        /// Progress text for the view. It is set from inside Task.Run, and each Import* step
        /// overwrites it with its own "item i of count" string.
        /// </summary>
        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        /// <summary>
        /// Read from App.CurrentUser once, when the view model is built. The view can change it,
        /// and ImportData writes it to the database and back to the user only after a successful
        /// commit.
        /// </summary>
        public bool FrontCamera { get; set; } = App.CurrentUser.FrontCamera;
        /// <summary>
        /// Runs the whole download on a worker thread and swaps the main page afterwards. An
        /// exception thrown inside the task ends, as an empty server result does, in the error
        /// alert below and LoginPage.
        /// </summary>
        public async void ImportData()
        {
            // Becomes true only after Commit returns, so any earlier exception or an empty server
            // result takes the error branch.
            bool success = false;

            try
            {
                await Task.Run(async () =>
                {
                    Message = AppResources.RetrievingDataFromServer;
                    // The window starts seven days before today and ends 21 days after it, 28 days
                    // in all. The schedules are fetched before GetAll and outside the transaction.
                    var schedules = await ApiSync.GetSchedule(App.Token, DateTime.Today.AddDays(-7), DateTime.Today.AddDays(21));
                    var result = await ApiSync.GetAll(App.Token, Settings.DeviceId);

                    // An empty dictionary opens no transaction and leaves success false, so the
                    // user gets the error alert and the login page.
                    if (result.Count > 0)
                    {

                        using (var conn = new Database().GetConnection())
                        {
                            // Nothing is kept unless every step commits: a failure leaves the
                            // transaction open, and closing the connection rolls it back.
                            conn.BeginTransaction();
                            Message = AppResources.ImportingConfigurations;

                            // Must run first: the returned unit's Id is what every later helper
                            // writes into UnitId.
                            var unit = ImportUnit(result, conn);

                            ImportSectors(result, conn, unit);

                            // When the server's list contains the logged-in user, this replaces
                            // App.CurrentUser. Every later App.CurrentUser.UnitId in this
                            // transaction then reads the server's copy.
                            ImportUsers(result, conn, unit);                        

                            // Only customers of the current user's unit are flagged, but every
                            // contact row is. Nothing in this method writes either table back
                            // afterwards.
                            conn.Execute("update contact_customers set Removed=1");
                            conn.Execute($"update customers set Removed=1 where UnitId = {App.CurrentUser.UnitId}");
                            ImportSchedules(schedules, conn);

                            // This is the only optional key besides Standards and
                            // NeedCalibrationFrequency. The other sections are read with the
                            // indexer, so a missing key throws KeyNotFoundException and the
                            // transaction is rolled back.
                            if (result.ContainsKey("AccreditationAreas"))
                            {
                                ImportAccreditationArea(result, conn, unit);
                            }
                            ImportInstrumentTypes(result, conn, unit);

                            ImportMeasumentUnits(result, conn, unit);

                            ImportSuppliers(result, conn, unit);

                            ImportCalibrationTypes(result, conn, unit);
                            ImportAditionalFields(result, conn, unit);
                            ImportElectronicProcedures(result, conn, unit);
                            ImportStandards(result, conn, unit);
                            // Writes to Settings, not to conn, so this value is not part of the
                            // transaction.
                            SetRequiredFrequency(result);

                            // The sync time is saved in the same transaction, so it is stored only
                            // if the whole import commits.
                            App.Configuration.LastSync = DateTime.Now;                        
                            conn.InsertOrReplace(App.Configuration);

                            var updateLast = "update users set FrontCamera = ? where users.Identifier = ?";
                            // Stores the camera choice on the current user's row, which
                            // ImportUsers has just rewritten from server data.
                            conn.Execute(updateLast, FrontCamera, App.CurrentUser.Identifier);
                            conn.Commit();

                            success = true;

                        }
                    }
                });
            }
            catch (Exception ex)
            {
                // The error is reported and swallowed. Execution then falls through to the success
                // check with success still false.
                Crashes.TrackError(ex);
            }

            if (success)
            {
                // App.CurrentUser may now be the server copy set in ImportUsers, so the camera
                // choice is copied onto that object as well.
                App.CurrentUser.FrontCamera = FrontCamera;
                Application.Current.MainPage = new MainPage();
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Attention, AppResources.GeneralError, AppResources.Ok);
                Application.Current.MainPage = new LoginPage();
            }
        }

        /// <summary>
        /// Flags the unit's revisions, then writes each revision with its tables, and each table
        /// with its columns, rows and standard bands. Child rows are flagged per parent just before
        /// that parent's children are reinserted. For example, if a table had three columns and the
        /// server now sends two, the one not sent keeps Removed=1.
        /// </summary>
        private void ImportElectronicProcedures(Dictionary<string, object> result, SQLiteConnection conn, Unit unit)
        {
            conn.Execute($"update e_procedures_revisions set Removed=1 where UnitId = {App.CurrentUser.UnitId}");

            var electronicProcedures = JsonConvert.DeserializeObject<List<EProcedureRevision>>(result["EProcedures"].ToString());

            var i = 1;
            foreach (var revision in electronicProcedures)
            {
                Message = string.Format(AppResources.ImportingEProcedures, i, electronicProcedures.Count);
                revision.UnitId = unit.Id;
                conn.InsertOrReplace(revision);

                conn.Execute("update reg_tables set Removed=1 where ERevisionIdentifier=?", revision.Identifier);

                foreach (var table in revision.Tables)
                {
                    table.ERevisionIdentifier = revision.Identifier;
                    // The null-conditional reads leave these identifiers null when the server
                    // omits the referenced object, instead of throwing.
                    table.CalibrationTypeIdentifier = table.CalibrationType?.Identifier;
                    table.MeasurementUnitIdentifier = table.MeasurementUnit?.Identifier;
                    table.PhysicalQuantityIdentifier = table.PhysicalQuantity?.Identifier;
                    conn.InsertOrReplace(table);

                    conn.Execute("update reg_columns set Removed=1 where TableIdentifier=?", table.Identifier);
                    conn.Execute("update reg_rows set Removed=1 where TableIdentifier=?", table.Identifier);
                    conn.Execute("update reg_standard_bands set Removed=1 where TableIdentifier=?", table.Identifier);
                    foreach (var column in table.Columns)
                    {
                        column.TableIdentifier = table.Identifier;
                        conn.InsertOrReplace(column);
                    }

                    foreach (var row in table.Rows)
                    {
                        row.TableIdentifier = table.Identifier;
                        conn.InsertOrReplace(row);
                    }

                    foreach (var band in table.StandardBands)
                    {
                        band.TableIdentifier = table.Identifier;
                        conn.InsertOrReplace(band);
                    }
                }

                i++;
            }
        }

        /// <summary>
        /// Unlike the soft-deleted tables, the field-to-instrument-type links are hard-deleted per
        /// field and rebuilt from InstrumentTypes. A field whose InstrumentTypes is null ends up
        /// with no links.
        /// </summary>
        private void ImportAditionalFields(Dictionary<string, object> result, SQLiteConnection conn, Unit unit)
        {
            var i = 1;
            conn.Execute($"update aditional_fields set Removed=1 where UnitId = {App.CurrentUser.UnitId}");
            var aditionalFields = JsonConvert.DeserializeObject<List<AditionalField>>(result["AditionalFields"].ToString());

            foreach (var af in aditionalFields)
            {
                Message = string.Format(AppResources.ImportingAditionalFields, i, aditionalFields.Count);
                af.UnitId = unit.Id;
                conn.InsertOrReplace(af);

                conn.Execute("delete from aditional_fields_inst_types where AditionalFieldIdentifier=?", af.Identifier);

                if (af.InstrumentTypes != null)
                {
                    foreach (var instrumentType in af.InstrumentTypes)
                    {
                        conn.Execute("insert into aditional_fields_inst_types (InstrumentTypeIdentifier, AditionalFieldIdentifier) values (?,?)", instrumentType.Identifier, af.Identifier);
                    }

                    i++;
                }
            }
        }

        private void ImportCalibrationTypes(Dictionary<string, object> result, SQLiteConnection conn, Unit unit)
        {
            var i = 1;
            conn.Execute($"update calibration_types set Removed=1 where UnitId = {App.CurrentUser.UnitId}");
            var calibrationTypes = JsonConvert.DeserializeObject<List<CalibrationType>>(result["CalibrationTypes"].ToString());

            foreach (var calibrationType in calibrationTypes)
            {
                Message = string.Format(AppResources.ImportingCalibrationTypes, i, calibrationTypes.Count);
                calibrationType.UnitId = unit.Id;
                conn.InsertOrReplace(calibrationType);
                i++;
            }
        }

        /// <summary>
        /// The progress text uses the manufacturers resource string, but the rows go to the
        /// suppliers table.
        /// </summary>
        private void ImportSuppliers(Dictionary<string, object> result, SQLiteConnection conn, Unit unit)
        {
            var i = 1;
            conn.Execute($"update suppliers set Removed=1 where UnitId = {App.CurrentUser.UnitId}");
            var suppliers = JsonConvert.DeserializeObject<List<Supplier>>(result["Suppliers"].ToString());

            foreach (var supplier in suppliers)
            {
                Message = string.Format(AppResources.ImportingManufacturers, i, suppliers.Count);
                supplier.UnitId = unit.Id;
                conn.InsertOrReplace(supplier);
                i++;
            }
        }

        /// <summary>
        /// Each physical quantity is stamped with the unit and written before its measurement unit.
        /// A measurement unit without a PhysicalQuantity throws here, which aborts and rolls back
        /// the whole import.
        /// </summary>
        private void ImportMeasumentUnits(Dictionary<string, object> result, SQLiteConnection conn, Unit unit)
        {
            var i = 1;
            conn.Execute($"update measurement_units set Removed=1 where UnitId = {App.CurrentUser.UnitId}");
            var measurementUnits = JsonConvert.DeserializeObject<List<MeasurementUnit>>(result["MeasurementUnits"].ToString());

            foreach (var measumentUnit in measurementUnits)
            {
                Message = string.Format(AppResources.ImportingMeasurementUnits, i, measurementUnits.Count);
                measumentUnit.UnitId = unit.Id;
                measumentUnit.PhysicalQuantityIdentifier = measumentUnit.PhysicalQuantity.Identifier;
                measumentUnit.PhysicalQuantity.UnitId = unit.Id;
                conn.InsertOrReplace(measumentUnit.PhysicalQuantity);
                conn.InsertOrReplace(measumentUnit);
                i++;
            }
        }

        /// <summary>
        /// Parameters are flagged across all units, not only the current one. Models are flagged
        /// per instrument type, and the type-to-standard links are deleted and rebuilt from the
        /// server list. InstrumentModels, Standards and Parameters are iterated without null
        /// checks, so a null list throws.
        /// </summary>
        private void ImportInstrumentTypes(Dictionary<string, object> result, SQLiteConnection conn, Unit unit)
        {
            var i = 1;
            conn.Execute($"update instrument_types set Removed=1 where UnitId = {App.CurrentUser.UnitId}");
            conn.Execute($"update instrument_types_parameters set Removed=1");
            var instrumentTypes = JsonConvert.DeserializeObject<List<InstrumentType>>(result["InstrumentTypes"].ToString());

            foreach (var instrumentType in instrumentTypes)
            {
                Message = string.Format(AppResources.ImportingInstrumentTypes, i, instrumentTypes.Count);
                instrumentType.UnitId = unit.Id;
                conn.InsertOrReplace(instrumentType);
                conn.Execute("update instruments_models set Removed=1 where InstrumentTypeIdentifier=?", instrumentType.Identifier);
                foreach (var model in instrumentType.InstrumentModels)
                {
                    model.InstrumentTypeIdentifier = instrumentType.Identifier;
                    conn.InsertOrReplace(model);
                }

                conn.Execute("delete from instrument_type_standards where InstrumentTypeIdentifier=?", instrumentType.Identifier);

                foreach (var standard in instrumentType.Standards)
                {
                    conn.Execute("insert into instrument_type_standards (InstrumentTypeIdentifier, StandardIdentifier) values (?,?)", instrumentType.Identifier, standard.Identifier);
                }

                foreach (var itp in instrumentType.Parameters)
                {
                    itp.InstrumentTypeIdentifier = instrumentType.Identifier;
                    conn.InsertOrReplace(itp);
                }


                i++;
            }
        }

        private void ImportAccreditationArea(Dictionary<string, object> result, SQLiteConnection conn, Unit unit)
        {
            var i = 1;
            conn.Execute($"update accreditation_areas set Removed=1 where UnitId = {App.CurrentUser.UnitId}");
            var accreditationAreas = JsonConvert.DeserializeObject<List<AccreditationArea>>(result["AccreditationAreas"].ToString());

            foreach (var accreditationArea in accreditationAreas)
            {
                Message = string.Format(AppResources.ImportingAccreditationArea, i, accreditationAreas.Count);
                accreditationArea.UnitId = unit.Id;
                conn.InsertOrReplace(accreditationArea);
                i++;
            }
        }

        /// <summary>
        /// Every schedule row is flagged regardless of unit. SaveSchedule then writes each server
        /// schedule through the same connection, so it stays inside the transaction.
        /// </summary>
        private void ImportSchedules(List<Schedule> schedules, SQLiteConnection conn)
        {                         
            conn.Execute($"update schedules set Removed=1");

            var i = 1;
            foreach (var schedule in schedules)
            {
                Message = string.Format(AppResources.ImportingSchedule, i, schedules.Count);
                schedule.SaveSchedule(conn);
                i++;
            }
        }

        private void ImportUsers(Dictionary<string, object> result, SQLiteConnection conn, Unit unit)
        {
            var i = 1;

            // The logged-in user is left out of the flag, so that user's row is never marked
            // removed even if the server list omits them.
            conn.Execute($"update users set Removed=1 where Identifier<>? and UnitId = {App.CurrentUser.UnitId}", App.CurrentUser.Identifier);

            var users = JsonConvert.DeserializeObject<List<User>>(result["Users"].ToString());
            foreach (var user in users)
            {
                Message = string.Format(AppResources.ImportingUsers, i, users.Count);
                user.UnitId = unit.Id;
                user.Unit = unit;
                user.RoleIdentifier = user.Role.Identifier;

                // For the logged-in user, the session's token id and password are carried onto the
                // server's object. That object then becomes App.CurrentUser.
                if (user.Identifier == App.CurrentUser.Identifier)
                {
                    user.IsActive = true;
                    user.TokenId = App.Token.Id;
                    user.Password = App.CurrentUser.Password;
                    App.CurrentUser = user;
                }
                else
                {
                    // Only the logged-in user keeps a token link; every other user is stored with
                    // TokenId null.
                    user.TokenId = null;
                }

                // The role is written before the user so the RoleIdentifier set above points at a
                // stored role. A user without a Role throws earlier, when RoleIdentifier is read.
                conn.InsertOrReplace(user.Role);
                conn.InsertOrReplace(user);
                i++;
            }
        }

        private void ImportSectors(Dictionary<string, object> result, SQLiteConnection conn, Unit unit)
        {
            var i = 1;
            conn.Execute($"update sectors set Removed=1 where UnitId = {App.CurrentUser.UnitId}");
            var sectors = JsonConvert.DeserializeObject<List<Model.Sector>>(result["Sectors"].ToString());
            foreach (var sector in sectors)
            {
                Message = string.Format(AppResources.ImportingSectors, i, sectors.Count);
                sector.UnitId = unit.Id;
                conn.InsertOrReplace(sector);
                i++;
            }
        }

        /// <summary>
        /// Matches the server's unit to a local row by Cnpj. If a row exists, its Id is copied over
        /// so Update rewrites that row; otherwise the unit is inserted.
        /// </summary>
        private Unit ImportUnit(Dictionary<string, object> result, SQLiteConnection conn)
        {
            var unit = JsonConvert.DeserializeObject<Unit>(result["CompanyData"].ToString());

            // Splitting on "::" with RemoveEmptyEntries skips empty parts: "a::::b::c" yields a,
            // b, c. Fewer than three non-empty parts throws IndexOutOfRangeException and rolls
            // back the import.
            var colors = result["ColorPreference"].ToString().Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries);
            unit.ColorSMC = colors[0];
            unit.ColorSMP = colors[1];
            unit.ColorReference = colors[2];

            var dbUnit = Unit.GetUnit(conn, unit.Cnpj);

            if (dbUnit == null)
            {
                conn.Insert(unit);
            }
            else
            {
                unit.Id = dbUnit.Id;
                conn.Update(unit);
            }
            return unit;
        }

        /// <summary>
        /// Nothing is imported when the key is missing, its value is null, or the JSON deserializes
        /// to null. Unlike the other sections, existing standards are not flagged Removed first.
        /// </summary>
        private void ImportStandards(Dictionary<string, object> result, SQLiteConnection conn, Unit unit)
        {
            if (!result.ContainsKey("Standards") || result["Standards"] == null)
                return;

            var standards = JsonConvert.DeserializeObject<List<Standard>>(result["Standards"].ToString());
            if (standards == null)
                return;

            var i = 1;
            foreach (var standard in standards)
            {
                Message = string.Format(AppResources.ImportingStandards, i, standards.Count);

                standard.UnitId = unit.Id;
                // Each standard needs a non-null InstrumentType, and each band a non-null
                // Measurement. The instrument type is stamped with the unit and stored before the
                // standard that refers to it.
                standard.InstrumentTypeIdentifier = standard.InstrumentType.Identifier;
                standard.InstrumentType.UnitId = unit.Id;

                conn.InsertOrReplace(standard.InstrumentType);

                conn.InsertOrReplace(standard);
                foreach (var band in standard.Bands)
                {
                    band.StandardIdentifier = standard.Identifier;
                    band.MeasurementIdentifier = band.Measurement.Identifier;
                    conn.InsertOrReplace(band);
                }

                i++;
            }
        }

        private void SetRequiredFrequency(Dictionary<string, object> result)
        {
            // With the key absent or null, the previous Settings value is kept.
            if (!result.ContainsKey("NeedCalibrationFrequency") || result["NeedCalibrationFrequency"] == null)
                return;

            Settings.NeedFrequencyCalibration = Converter.ToBoolean(result["NeedCalibrationFrequency"]);
        }
    }
}
