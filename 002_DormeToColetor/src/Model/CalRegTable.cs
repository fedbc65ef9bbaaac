/*
 * CalRegTable links a registration table to one instrument band, or to no band for assays, and is
 * stored in the "cal_reg_tables" SQLite table; every member marked Ignore is held in memory only.
 * GetCalibrationTables loads revisions and tables, narrows them by customer, instrument type and
 * calibration type, and attaches measurement units. It then runs five matching passes per band,
 * each more permissive than the last, so the earlier pass decides which same-named table is kept.
 * GetAssayTables builds entries without a band. The display properties read the Table and Band
 * navigation objects, so callers must fill these before binding.
 */
using LorleLix.Tools;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Resources;
using Microsoft.AppCenter.Crashes;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.CommunityToolkit.ObjectModel;

namespace DormeTo.Coletor.Model
{
    [Table("cal_reg_tables")]
    [Preserve(AllMembers = true)]
    public class CalRegTable : Base
    {
        public string CollectionIdentifier { get; set; }

        /// <summary>
        /// Navigation objects are not persisted; only the matching identifier strings are stored,
        /// and callers fill these properties after loading.
        /// </summary>
        [Ignore]
        public Collection Collection { get; set; }

        public string TableIdentifier { get; set; }

        [Ignore]
        public RegTable Table { get; set; }

        public string Name { get; set; }

        public int Sequence { get; set; }

        public string BandIdentifier { get; set; }

        [Ignore]
        public InstrumentBand Band { get; set; }

        /// <summary>
        /// Backing fields go through the inherited SetProperty so that bound views are notified
        /// when the value changes.
        /// </summary>
        private bool _isFirst;
        [Ignore]
        public bool IsFirst
        {
            get { return _isFirst; }
            set { SetProperty(ref _isFirst, value); }
        }

        private bool _isLast;
        [Ignore]
        public bool IsLast
        {
            get { return _isLast; }
            set { SetProperty(ref _isLast, value); }
        }

        /// <summary>
        /// Rows and Parameters are plain auto-properties, so replacing the whole collection raises
        /// no change notification, unlike StandardBands.
        /// </summary>
        [Ignore]
        public ObservableRangeCollection<CalRegRow> Rows { get; set; }

        [Ignore]
        public ObservableRangeCollection<CalParameter> Parameters { get; set; }

        private ObservableRangeCollection<CalStandardBand> _standardBands;
        [Ignore]
        public ObservableRangeCollection<CalStandardBand> StandardBands
        {
            get { return _standardBands; }
            set { SetProperty(ref _standardBands, value); }
        }

        /// <summary>
        /// All three collections start empty, so a new instance never exposes null lists unless a
        /// caller assigns null later.
        /// </summary>
        public CalRegTable()
        {
            Rows = new ObservableRangeCollection<CalRegRow>();
            Parameters = new ObservableRangeCollection<CalParameter>();
            StandardBands = new ObservableRangeCollection<CalStandardBand>();
        }

        /// <summary>
        /// Builds a summary of the chosen standard bands for display, counting distinct standards
        /// by their Identifier.
        /// </summary>
        public string SelectedStandards
        {
            get
            {
                if (StandardBands != null && StandardBands.Any())
                {
                    var standardsNb = StandardBands.Select(csb => csb.Band.Standard)
                        .Distinct(s => s.Identifier).Count();

                    // A single band implies a single standard, giving the "one band of one
                    // standard" text.
                    if (StandardBands.Count == 1 && standardsNb == 1)
                        return AppResources.TxtOneBandOf + " " + AppResources.TxtOneStandard;

                    // The single-band case has already returned, so this branch only sees two or
                    // more bands, e.g. 3 bands of one standard gives "3 <many bands of> <one
                    // standard>".
                    if (StandardBands.Count >= 1 && standardsNb == 1)
                        return $"{StandardBands.Count} {AppResources.TxtManyBandsOf} " +
                            $"{AppResources.TxtOneStandard}";

                    // Several standards, e.g. 5 bands spread over 2 standards, gives "5 <many
                    // bands of> 2 <many standards>".
                    return $"{StandardBands.Count} {AppResources.TxtManyBandsOf} " +
                        $"{standardsNb} {AppResources.TxtManyStandards}";
                }

                // Reached when StandardBands is null or empty.
                return AppResources.NoneSelected;
            }
        }

        [Ignore]
        public string NameFormated
        {
            get
            {
                // Falls back to the stored Name when the table or its revision has not been
                // attached; otherwise it shows the revision, e.g. code "R2" and name "Torque" give
                // "R2: Torque".
                if (Table == null || Table.ERevision == null)
                    return Name;

                return Table.ERevision.Code + ": " + Table.ERevision.Name;
            }
        }

        [Ignore]
        public string NameBand
        {
            get
            {
                // Without a band only the name is shown; otherwise the band's own formatted name
                // is appended after " - ".
                if (Band == null)
                    return Name;

                return Name + " - " + Band.NameFormated;
            }
        }

        private bool _isSelected;
        [Ignore]
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        /// <summary>
        /// Returns the calibration candidates for every band of the instrument, ordered by revision
        /// name, table sequence and band row index.
        /// </summary>
        public static List<CalRegTable> GetCalibrationTables(SQLiteConnection conn,
         Instrument instrument, string calibrationType, string customerIdentifier)
        {
            try
            {
                // Keeps revisions that are not removed and either have no customer restriction or
                // list the given customer.
                var revisions = conn.Table<EProcedureRevision>().Where(epr =>
                    (epr.CustomersIdentifiers == null ||
                     epr.CustomersIdentifiers.Contains(customerIdentifier))
                    && !epr.Removed).ToList();

                var regTables = conn.Table<RegTable>().Where(rt => !rt.Removed).ToList();

                // Revisions are attached before the instrument-type filter, so a table whose
                // revision failed the customer filter gets a null ERevision; the next two filters
                // drop such tables.
                regTables.ForEach(tb => tb.ERevision = revisions.FirstOrDefault(r =>
                    r.Identifier == tb.ERevisionIdentifier));

                revisions = revisions.Where(epr => !string.IsNullOrEmpty(epr.InstrumentTypesIdentifiers) &&
                                         epr.InstrumentTypesIdentifiers.Contains(instrument.InstrumentType.Identifier)).ToList();
                // After this step each remaining table has a matching revision, so the later
                // ordering by ERevision.Name has a revision to read.
                regTables = regTables.Where(rt => revisions.Any(r => r.Identifier == rt.ERevisionIdentifier)).ToList();
                // A table's own calibration type takes precedence over its revision's. A table
                // with a blank type is kept when its revision's type is blank or equals
                // calibrationType. For example, a blank table under a revision of type "X" is
                // dropped when calibrationType is "Y".
                regTables = regTables.Where(rt => (rt.CalibrationTypeIdentifier.IsNullOrWhiteSpace() &&
                                                 (rt.ERevision == null || rt.ERevision.CalibrationTypeIdentifier.IsNullOrWhiteSpace())) ||
                                                (rt.CalibrationTypeIdentifier.IsNullOrWhiteSpace() && rt.ERevision?.CalibrationTypeIdentifier == calibrationType) ||
                                                rt.CalibrationTypeIdentifier == calibrationType).ToList();

                var unitIdentifiers = regTables.Where(t => !string.IsNullOrWhiteSpace(t.MeasurementUnitIdentifier))
                                   .Select(sb => sb.MeasurementUnitIdentifier).Distinct().ToArray();

                // Builds one "?" placeholder per distinct unit identifier so the values are passed
                // as query parameters.
                var queryUnities = @"select mu.* from measurement_units mu
                         where mu.Removed=0 and mu.Identifier in (" +
                                   string.Join(",", unitIdentifiers.Select(i => "?")) + ")";

                // The query is skipped when no table names a unit. Removed units are not loaded,
                // so a table whose unit is removed ends up with a null MeasurementUnit and is
                // handled by the unit-less passes below.
                var units = regTables.Where(t => !string.IsNullOrWhiteSpace(t.MeasurementUnitIdentifier)).Count() > 0
                    ? conn.Query<MeasurementUnit>(queryUnities, unitIdentifiers.Cast<object>().ToArray()).ToList() : new List<MeasurementUnit>();

                regTables.ForEach(item => item.MeasurementUnit =
                      units.FirstOrDefault(mu => mu.Identifier == item.MeasurementUnitIdentifier));

                var lstCalRegTable = new List<CalRegTable>();

                foreach (var band in instrument.InstrumentBands)
                {
                    // Loads the band's references onto the instrument's own band object as a side
                    // effect of this query.
                    band.References = InstrumentBandReference.GetReferencesByBand(conn, band.Identifier);

                    // First pass: same unit abbreviation and exactly the same limits. Nullable
                    // equality treats two null limits as equal.
                    var listByBand = regTables.Where(obj => obj.MeasurementUnit != null &&
                        obj.MeasurementUnit.Abbreviation == band.MeasurementUnit.Abbreviation &&
                        obj.MinValue == band.MinValue && obj.MaxValue == band.MaxValue).ToList();

                    if (listByBand != null && listByBand.Count > 0)
                    {
                        foreach (var table in listByBand)
                        {
                            // Duplicates are keyed on table name, revision and band. A table
                            // matched by an earlier pass blocks any same-named table of that
                            // revision for this band.
                            if (!lstCalRegTable.Any(obj => obj.Name == table.Name &&
                                  obj.Table.ERevisionIdentifier == table.ERevisionIdentifier &&
                                  obj.BandIdentifier == band.Identifier))
                            {

                                // Each entry gets a fresh identifier, so running the method twice
                                // yields distinct objects for the same table and band.
                                var crt = new CalRegTable
                                {
                                    Identifier = Util.GetIdentifier(),
                                    Table = table,
                                    TableIdentifier = table.Identifier,
                                    Name = table.Name,
                                    BandIdentifier = band.Identifier,
                                    Band = band
                                };

                                lstCalRegTable.Add(crt);
                            }
                        }
                    }

                    // Second pass: the table range encloses the band range, e.g. a 0–100 table
                    // covers a 10–50 band. A null table limit fails this test under lifted
                    // comparison.
                    foreach (var table in regTables.Where(obj => obj.MeasurementUnit != null &&
                        obj.MeasurementUnit.Abbreviation == band.MeasurementUnit.Abbreviation &&
                        obj.MinValue <= band.MinValue && obj.MaxValue >= band.MaxValue))
                    {

                        if (!lstCalRegTable.Any(obj => obj.Name == table.Name &&
                                  obj.Table.ERevisionIdentifier == table.ERevisionIdentifier &&
                                  obj.BandIdentifier == band.Identifier))
                        {

                            var crt = new CalRegTable
                            {
                                Identifier = Util.GetIdentifier(),
                                Table = table,
                                TableIdentifier = table.Identifier,
                                Name = table.Name,
                                BandIdentifier = band.Identifier,
                                Band = band
                            };

                            lstCalRegTable.Add(crt);
                        }
                    }

                    // Third pass: same unit abbreviation and an open table range, either a minimum
                    // without a maximum or no minimum at all.
                    foreach (var table in regTables.Where(obj => obj.MeasurementUnit != null &&
                             obj.MeasurementUnit.Abbreviation == band.MeasurementUnit.Abbreviation &&
                             ((obj.MinValue.HasValue && !obj.MaxValue.HasValue) || 
                             !obj.MinValue.HasValue)))
                    {

                        if (!lstCalRegTable.Any(obj => obj.Name == table.Name &&
                                  obj.Table.ERevisionIdentifier == table.ERevisionIdentifier &&
                                  obj.BandIdentifier == band.Identifier))
                        {

                            var crt = new CalRegTable
                            {
                                Identifier = Util.GetIdentifier(),
                                Table = table,
                                TableIdentifier = table.Identifier,
                                Name = table.Name,
                                BandIdentifier = band.Identifier,
                                Band = band
                            };

                            lstCalRegTable.Add(crt);
                        }
                    }

                    // Fourth pass: tables without a unit but with the band unit's physical
                    // quantity, using the same open-range rule.
                    foreach (var table in regTables.Where(obj => obj.MeasurementUnit == null && 
                               obj.PhysicalQuantityIdentifier != null &&
                               band.MeasurementUnit.PhysicalQuantityIdentifier != null &&
                               obj.PhysicalQuantityIdentifier == band.MeasurementUnit.PhysicalQuantityIdentifier &&
                             ((obj.MinValue.HasValue && !obj.MaxValue.HasValue) || !obj.MinValue.HasValue)))
                    {

                        if (!lstCalRegTable.Any(obj => obj.Name == table.Name &&
                                  obj.Table.ERevisionIdentifier == table.ERevisionIdentifier &&
                                  obj.BandIdentifier == band.Identifier))
                        {

                            var crt = new CalRegTable
                            {
                                Identifier = Util.GetIdentifier(),
                                Table = table,
                                TableIdentifier = table.Identifier,
                                Name = table.Name,
                                BandIdentifier = band.Identifier,
                                Band = band
                            };

                            lstCalRegTable.Add(crt);
                        }
                    }

                    // Last pass: tables with neither unit nor physical quantity match every band
                    // of the instrument.
                    foreach (var table in regTables.Where(obj => obj.MeasurementUnit == null && obj.PhysicalQuantityIdentifier == null).ToList())
                    {

                        if (!lstCalRegTable.Any(obj => obj.Name == table.Name &&
                                  obj.Table.ERevisionIdentifier == table.ERevisionIdentifier &&
                                  obj.BandIdentifier == band.Identifier))
                        {

                            var crt = new CalRegTable
                            {
                                Identifier = Util.GetIdentifier(),
                                Table = table,
                                TableIdentifier = table.Identifier,
                                Name = table.Name,
                                BandIdentifier = band.Identifier,
                                Band = band
                            };

                            lstCalRegTable.Add(crt);
                        }
                    }
                }
                // Sequence is copied from the source table so the sort below and any persisted
                // copy use the table's order.
                lstCalRegTable.ForEach(sp => sp.Sequence = sp.Table.Sequence);

                return lstCalRegTable.OrderBy(sp => sp.Table.ERevision.Name)
                    .ThenBy(sp => sp.Sequence).ThenBy(sp => sp.Band.RowIndex).ToList();
            }
            catch(Exception ex)
            {
                // Any exception is reported to App Center and yields an empty list, which callers
                // cannot tell apart from having no matching tables.
                Crashes.TrackError(ex);
                return new List<CalRegTable>();
            }
        }

        /// <summary>
        /// Builds one band-less entry per matching table. There is no customer filter and no
        /// exception handling, so errors reach the caller.
        /// </summary>
        public static List<CalRegTable> GetAssayTables(SQLiteConnection conn,
            int unitId, Instrument instrument, string calibrationType)
        {
            var revisions = conn.Table<EProcedureRevision>().Where(epr =>
                !epr.Removed).ToList();
            
            revisions = revisions.Where(epr => !string.IsNullOrEmpty(epr.InstrumentTypesIdentifiers) &&
                                         epr.InstrumentTypesIdentifiers
                                         .Contains(instrument.InstrumentType.Identifier))
                                         .ToList();

            var tables = conn.Table<RegTable>().Where(rt => !rt.Removed).ToList();

            // Only the table's own calibration type is checked here; a revision's calibration type
            // plays no part, unlike in GetCalibrationTables.
            var regTables = tables.Where(rt =>
                revisions.Any(r => r.Identifier == rt.ERevisionIdentifier) &&
                (string.IsNullOrWhiteSpace(rt.CalibrationTypeIdentifier) || 
                rt.CalibrationTypeIdentifier == calibrationType)).ToList();

            var listCalibrationRegTables = new List<CalRegTable>();

            // Revisions are attached after filtering, so every kept table has a non-null ERevision
            // for the ordering below.
            regTables.ForEach(item => item.ERevision =
                revisions.FirstOrDefault(r => r.Identifier == 
                item.ERevisionIdentifier));

            foreach (var table in regTables)
            {
                var crt = new CalRegTable
                {
                    Identifier = Util.GetIdentifier(),
                    Table = table,
                    TableIdentifier = table.Identifier,
                    Name = table.Name
                };

                listCalibrationRegTables.Add(crt);
            }

            // Sequence is not copied in this method and stays 0, so tables under the same revision
            // name keep their load order under the stable OrderBy.
            return listCalibrationRegTables.OrderBy(sp => 
                sp.Table.ERevision.Name).ThenBy(sp => sp.Sequence).ToList();
        }
    }
}
