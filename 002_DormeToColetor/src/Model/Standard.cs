/*
 * Maps the standards and standard_bands tables and loads standards together with their bands, each
 * band's measurement unit and each standard's instrument type, all linked in memory. Each loader
 * first reads the parent rows, then builds quoted IN lists from their identifiers to fetch the
 * children in one query per table, and finally links the rows in loops. The [Ignore] members carry
 * those links and are not stored. The display properties build their text from the links, so units
 * and type names only appear after a loader has filled them in.
 */
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Resources;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace DormeTo.Coletor.Model
{
    [Table("standards"), Preserve(AllMembers = true)]
    public class Standard : Base
    {
        private bool _isSelected = false;

        public int UnitId { get; set; }
        [Ignore]
        public Unit Unit { get; set; }

        public string Code { get; set; }

        public string SerialNumber { get; set; }

        public string InstrumentTypeIdentifier { get; set; }
        [Ignore]
        public InstrumentType InstrumentType { get; set; }

        [Ignore]
        public List<StandardBand> Bands { get; set; }

        [Ignore]
        public string BandsFormated
        {
            get
            {
                // When there are no bands, or Bands was never loaded, the result is an empty
                // string rather than null.
                if (Bands == null || Bands.Count == 0)
                    return "";

                // A single band is spelled out with the same text as StandardBand.NameFormated.
                // For example, min 0, max 100 and precision 0.5 give "name: 0 a 100abbr /0.5abbr".
                // The precision part is dropped when Precision is null or rounds to 0, and the
                // abbreviation is empty when no measurement is attached.
                if (Bands.Count == 1)
                {
                    var band = Bands[0];

                    var text = "{0}: {1} a {2}{3}{4}";

                    return string.Format(text, band.Name.Decode(), band.MinValueFormated, band.MaxValueFormated, band.Measurement?.Abbreviation.Decode(), band.Precision != null && band.PrecisionValueFormated != 0 ? $" /{band.PrecisionValueFormated}{band.Measurement?.Abbreviation.Decode()}" : null);
                }

                // Two or more bands collapse to a count: 3 bands give "3 " followed by the
                // localized Bands text.
                return Bands.Count + " " + AppResources.Bands;
            }
        }

        [Ignore]
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        [Ignore]
        public string CodeFormated
        {
            // Without a loaded instrument type only the code shows; with one, the code and the
            // type name are joined by a bullet.
            get { return InstrumentType != null ? $"{Code} • {InstrumentType.Name}" : Code; }
        }

        private bool _isFirst = false;

        [Ignore]
        public bool IsFirst
        {
            get => _isFirst;
            set => SetProperty(ref _isFirst, value);
        }

        private bool _isLast = false;

        [Ignore]
        public bool IsLast
        {
            get => _isLast;
            set => SetProperty(ref _isLast, value);
        }

        public static List<Standard> GetStandards(SQLiteConnection conn, int unitId)
        {
            // This stays a query rather than a list, so each lookup in the loop below reads from
            // the connection again.
            var instrumentTypes = conn.Table<InstrumentType>().Where(it => it.UnitId == unitId);

            // Only the unit's non-removed standards are kept, and this list drives every later
            // query.
            var standards = conn.Table<Standard>().Where(s => s.UnitId == unitId && !s.Removed).ToList();

            // All bands for these standards come from one query. Each identifier is wrapped in
            // single quotes with inner quotes doubled, as SQLite string literals require.
            var sql = @$"select sb.* from standard_bands sb
                         inner join standards s on (s.Identifier=sb.StandardIdentifier)
                         where sb.Removed=0 and s.Identifier in ({standards.Concat(s => $"'{s.Identifier?.Replace("'", "''")}'", ",", default, "0")})";

            var bands = conn.Query<StandardBand>(sql).ToList();

            // Measurement units are loaded once for the distinct identifiers the bands use.
            // Removed units are excluded, so a band that points at one gets a null Measurement and
            // no abbreviation.
            sql = @$"select mu.* from measurement_units mu
                         where mu.Removed=0 and mu.Identifier in ({bands.Select(sb => sb.MeasurementIdentifier).Distinct().Concat(i => $"'{i?.Replace("'", "''")}'", ",", default, "0")})";

            var measurements = conn.Query<MeasurementUnit>(sql).ToList();

            foreach (var band in bands)
                band.Measurement = measurements.FirstOrDefault(mu => mu.Identifier == band.MeasurementIdentifier);

            // Every standard gets a Bands list, which is empty when it has none. Each band is
            // pointed back at its standard so that FullName can show the standard's code.
            foreach (var standard in standards)
            {
                standard.InstrumentType = instrumentTypes.FirstOrDefault(it => it.Identifier == standard.InstrumentTypeIdentifier);
                standard.Bands = bands.Where(sb => sb.StandardIdentifier == standard.Identifier).ToList();
                standard.Bands?.ForEach(sb =>
                {
                    sb.Standard = standard;
                });
            }

            return standards;
        }

        /// <summary>
        /// Mirrors GetStandards but for removed standards. Their bands are still limited to
        /// non-removed ones, and here the bands are not pointed back at their standard, so Standard
        /// stays unset on them.
        /// </summary>
        public static List<Standard> GetRemovedStandards(SQLiteConnection conn, int unitId)
        {
            var instrumentTypes = conn.Table<InstrumentType>().Where(it => it.UnitId == unitId);

            var standards = conn.Table<Standard>().Where(s => s.UnitId == unitId && s.Removed).ToList();

            var sql = @$"select sb.* from standard_bands sb
                         inner join standards s on (s.Identifier=sb.StandardIdentifier)
                         where sb.Removed=0 and s.Identifier in ({standards.Concat(s => $"'{s.Identifier?.Replace("'", "''")}'", ",", default, "0")})";

            var bands = conn.Query<StandardBand>(sql).ToList();

            sql = @$"select mu.* from measurement_units mu
                         where mu.Removed=0 and mu.Identifier in ({bands.Select(sb => sb.MeasurementIdentifier).Distinct().Concat(i => $"'{i?.Replace("'", "''")}'", ",", default, "0")})";

            var measurements = conn.Query<MeasurementUnit>(sql).ToList();

            foreach (var band in bands)
                band.Measurement = measurements.FirstOrDefault(mu => mu.Identifier == band.MeasurementIdentifier);

            foreach (var standard in standards)
            {
                standard.InstrumentType = instrumentTypes.FirstOrDefault(it => it.Identifier == standard.InstrumentTypeIdentifier);
                standard.Bands = bands.Where(sb => sb.StandardIdentifier == standard.Identifier).ToList();
            }

            return standards;
        }
    }

    /// <summary>
    /// A band is one range of a standard, ordered within it by RowIndex. The Standard and
    /// Measurement links are filled only by the loaders below.
    /// </summary>
    [Table("standard_bands"), Preserve(AllMembers = true)]
    public class StandardBand : Base
    {
        private bool _isSelected = false;
        private bool _isSelectedChanged = false;

        public string StandardIdentifier { get; set; }
        [Ignore]
        public Standard Standard { get; set; }

        public int RowIndex { get; set; }

        public string Name { get; set; }
        public Decimal? MinValue { get; set; }
        public Decimal? MaxValue { get; set; }
        public Decimal? Precision { get; set; }

        public string MeasurementIdentifier { get; set; }
        [Ignore]
        public MeasurementUnit Measurement { get; set; }

        /// <summary>
        /// A null MinValue or MaxValue shows as 0 here, whereas RangeText leaves a missing end out.
        /// </summary>
        [Ignore]
        public string NameFormated => string.Format("{0}: {1} a {2}{3}{4}", Name.Decode(), MinValueFormated, MaxValueFormated, Measurement?.Abbreviation.Decode(), Precision != null && PrecisionValueFormated != 0 ? $" /{PrecisionValueFormated}{Measurement?.Abbreviation.Decode()}" : null);
        /// <summary>
        /// The value is rounded to the number of places Util.GetDecimalPlaces reports for that same
        /// value, and null becomes 0.
        /// </summary>
        [Ignore]
        public decimal MinValueFormated => MinValue == null ? 0 : Math.Round(MinValue.Value, DormeTo.Coletor.Helpers.Util.GetDecimalPlaces(MinValue.Value));
        [Ignore]
        public decimal MaxValueFormated => MaxValue == null ? 0 : Math.Round(MaxValue.Value, DormeTo.Coletor.Helpers.Util.GetDecimalPlaces(MaxValue.Value));
        [Ignore]
        public decimal PrecisionValueFormated => Precision == null ? 0 : Math.Round(Precision.Value, DormeTo.Coletor.Helpers.Util.GetDecimalPlaces(Precision.Value));

        /// <summary>
        /// When Standard is not linked, the interpolation gives an empty code, so the text starts
        /// with " • ".
        /// </summary>
        [Ignore]
        public string FullName => $"{Standard?.CodeFormated} • {NameFormated}";

        [Ignore]
        public bool IsSelected
        {
            get { return _isSelected; }
            // Every assignment marks IsSelectedChanged true, even one that repeats the current
            // value. Only an explicit assignment to IsSelectedChanged clears it again.
            set { SetProperty(ref _isSelected, value); IsSelectedChanged = true; }
        }
        [Ignore]
        public bool IsSelectedChanged
        {
            get { return _isSelectedChanged; }
            set { SetProperty(ref _isSelectedChanged, value); }
        }

        [Ignore]
        public string RangeText
        {
            get
            {
                // Starting from null works with +=, because concatenating null with a string
                // yields the string. With both ends null the result stays null. For example, min
                // 10 and max 20 give "10abbr", the localized TxtTo text, then "20abbr". The raw
                // values are used here, not the rounded ones.
                string text = null;

                if ((MinValue == null) && (MaxValue != null))
                {
                    text += MaxValue.Value + Measurement?.Abbreviation.Decode();
                }
                else if ((MinValue != null) && (MaxValue == null))
                {
                    text += MinValue.Value + Measurement?.Abbreviation.Decode();
                }
                else if ((MinValue != null) && (MaxValue != null))
                {
                    text += MinValue.Value + Measurement?.Abbreviation.Decode() + " " + AppResources.TxtTo + " " + MaxValue.Value + Measurement?.Abbreviation.Decode();
                }

                return text;
            }
        }

        [Ignore]
        public string PrecisionText
        {
            get
            {
                // A precision of 0 still shows here, while NameFormated drops it.
                if (Precision != null)
                    return AppResources.TxtAccuracyOf + " " + Precision.Value + Measurement?.Abbreviation.Decode();

                return AppResources.NotInformed;
            }
        }

        private bool _isFirst = false;

        [Ignore]
        public bool IsFirst
        {
            get => _isFirst;
            set => SetProperty(ref _isFirst, value);
        }

        private bool _isLast = false;

        [Ignore]
        public bool IsLast
        {
            get => _isLast;
            set => SetProperty(ref _isLast, value);
        }

        /// <summary>
        /// Only the unit's standards are used; when an instrument type is given, only those linked to
        /// that type. If that finds nothing, or no type is given and none of them is linked, all
        /// non-removed standards of the unit are used instead.
        /// </summary>
        public static List<StandardBand> GetBands(SQLiteConnection conn, int unitId, string instrumentType)
        {
            // The unit and the instrument type go in as bound parameters; only the identifiers in
            // the later IN lists are built into the text.
            var sql = @$"select s.* from standards s
                         inner join instrument_type_standards its on (its.StandardIdentifier=s.Identifier)
                         where s.Removed=0 and s.UnitId=?" + (!String.IsNullOrWhiteSpace(instrumentType) ? @" and its.InstrumentTypeIdentifier=?" : null);

            // The bound arguments must match the placeholders, so the instrument type is passed
            // only when its clause was appended.
            var standards = !String.IsNullOrWhiteSpace(instrumentType) ? conn.Query<Standard>(sql, unitId, instrumentType).ToList() : conn.Query<Standard>(sql, unitId).ToList();

            if (standards.Count == 0)
                standards = conn.Table<Standard>().Where(s => !s.Removed && s.UnitId == unitId).ToList();

            // Bands are read directly by standard identifier in one query, using the same quoting
            // as the IN lists above.
            sql = @$"select sb.* from standard_bands sb where sb.Removed=0 and sb.StandardIdentifier in ({standards.Concat(s => $"'{s.Identifier?.Replace("'", "''")}'", ",", default, "0")})";

            var bands = conn.Query<StandardBand>(sql).ToList();

            var instrumentTypes = conn.Table<InstrumentType>().Where(it => it.UnitId == unitId);

            sql = @$"select mu.* from measurement_units mu
                         where mu.Removed=0 and mu.Identifier in ({bands.Select(sb => sb.MeasurementIdentifier).Distinct().Concat(i => $"'{i?.Replace("'", "''")}'", ",", default, "0")})";

            var measurements = conn.Query<MeasurementUnit>(sql).ToList();

            // Bands were selected by the loaded standards' identifiers, so each one's standard is
            // found in that list. The standard's instrument type is looked up again for each of
            // its bands.
            foreach (var band in bands)
            {
                band.Standard = standards.FirstOrDefault(s => s.Identifier == band.StandardIdentifier);
                band.Standard.InstrumentType = instrumentTypes.FirstOrDefault(it => it.Identifier == band.Standard.InstrumentTypeIdentifier);
                band.Measurement = measurements.FirstOrDefault(mu => mu.Identifier == band.MeasurementIdentifier);
            }

            // Bands are sorted by their standard's code, then by RowIndex within a standard, e.g.
            // A1 row 0, A1 row 1, B2 row 0.
            return bands.OrderBy(sb => sb.Standard.Code).ThenBy(sb => sb.RowIndex).ToList();
        }


        /// <summary>
        /// Loads one band with its standard, that standard's instrument type and the band's
        /// measurement, each in its own query. No Removed filter applies, so removed rows are still
        /// returned and attached. Returns null when no band has the identifier.
        /// </summary>
        public static StandardBand GetByIdentifier(SQLiteConnection conn, string identifier)
        {
            var band = conn.Table<StandardBand>().FirstOrDefault(sb => sb.Identifier == identifier);

            if (band == null)
                return null;

            band.Standard = conn.Table<Standard>().FirstOrDefault(s => s.Identifier == band.StandardIdentifier);
            band.Standard.InstrumentType = conn.Table<InstrumentType>().FirstOrDefault(it => it.Identifier == band.Standard.InstrumentTypeIdentifier);
            band.Measurement = conn.Table<MeasurementUnit>().FirstOrDefault(mu => mu.Identifier == band.MeasurementIdentifier);

            return band;
        }
    }
}
