/*
 * Stores an instrument's measuring band and the reference points inside it, and gives a UI the
 * display text and per-row state for each band. InstrumentBand maps to the instrument_bands table.
 * Instrument, MeasurementUnit and References are marked Ignore, so they are filled separately
 * using the stored identifier strings. The display strings build on each other: MinValueFormated
 * and MaxValueFormated feed RangeText, RangeText feeds NameFormated, and NameFormated with
 * PrecisionText makes FullName. InstrumentBandReference rows link back to a band through
 * InstrumentBandIdentifier, and GetReferencesByBand reads them.
 */
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Resources;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DormeTo.Coletor.Model
{
    [Table("instrument_bands")]
    [Preserve(AllMembers = true)]
    public class InstrumentBand : Base
    {
        public string Name { get; set; }
        public decimal? MinValue { get; set; }
        public decimal? MaxValue { get; set; }
        public decimal? Precision { get; set; }
        public string InstrumentIdentifier { get; set; }
        /// <summary>
        /// Starts true while _isMoving starts false. Each setter changes only its own field, so
        /// nothing here keeps IsMoving and IsNotMoving opposite.
        /// </summary>
        private bool _isNotMoving = true;

        [Ignore]
        public Instrument Instrument { get; set; }

        public string MeasurementUnitIdentifier { get; set; }
        private MeasurementUnit _measurementUnit;

        [Ignore]
        public MeasurementUnit MeasurementUnit
        {
            get { return this._measurementUnit; }
            set { SetProperty(ref this._measurementUnit, value); }
        }

        private int _rowIndex;

        public int RowIndex
        {
            get { return this._rowIndex; }
            // The setter also raises a change for NameFormated, so bindings on that text are
            // re-read whenever the row index changes.
            set { SetProperty(ref this._rowIndex, value); OnPropertyChanged("NameFormated"); }
        }

        /// <summary>
        /// JSON reads and writes this list under the name InstrumentBandsReferences. Ignore keeps
        /// it out of this table, because the references live in instruments_bands_references.
        /// </summary>
        [Ignore]
        [JsonPropertyAttribute("InstrumentBandsReferences")]
        public List<InstrumentBandReference> References { get; set; }

        private bool _isMoving;

        [Ignore]
        public bool IsMoving
        {
            get { return this._isMoving; }
            set
            {
                SetProperty(ref this._isMoving, value);
            }
        }

        [Ignore]
        public bool IsNotMoving
        {
            get { return this._isNotMoving; }
            set
            {
                SetProperty(ref this._isNotMoving, value);
            }
        }

        [Ignore]
        public string NameFormated => $"{this.Name.Decode()}: {RangeText}";

        [Ignore]
        public string RangeText
        {
            get
            {
                // Only the bounds that are set are shown. If MeasurementUnit is null, the ?. gives
                // null and the concatenation adds nothing. For example, Min 0 and Max 10 in "mm"
                // give "0mm", TxtTo, then "10mm". With no bounds the result is null, so
                // NameFormated ends in ": ".
                if (this.MinValue == null && this.MaxValue != null)
                    return this.MaxValueFormated + this.MeasurementUnit?.Abbreviation.Decode();

                if (this.MinValue != null && this.MaxValue == null)
                    return this.MinValueFormated + this.MeasurementUnit?.Abbreviation.Decode();

                if (this.MinValue != null && this.MaxValue != null)
                    return MinValueFormated + this.MeasurementUnit?.Abbreviation.Decode() + " " + AppResources.TxtTo + " " + MaxValueFormated + this.MeasurementUnit?.Abbreviation.Decode();

                return null;
            }
        }

        [Ignore]
        public decimal MinValueFormated
        {
            get
            {
                // Reading this while MinValue is null throws from .Value. RangeText reads it only
                // after checking for null. The rounding keeps as many places as
                // Util.GetDecimalPlaces returns for the value.
                return Math.Round(this.MinValue.Value, Util.GetDecimalPlaces(this.MinValue.Value));
            }
        }

        [Ignore]
        public decimal MaxValueFormated
        {
            get
            {
                // Like MinValueFormated, this throws when MaxValue is null, so callers must check
                // MaxValue first.
                return Math.Round(this.MaxValue.Value, Util.GetDecimalPlaces(this.MaxValue.Value));
            }
        }

        [Ignore]
        public string PrecisionText
        {
            get
            {
                // With no precision, the localized NotInformed text is shown instead of a number.
                if (this.Precision != null)
                    return AppResources.TxtAccuracyOf + " " + Math.Round(this.Precision.Value, Util.GetDecimalPlaces(this.Precision.Value)) + this.MeasurementUnit?.Abbreviation.Decode();

                return AppResources.NotInformed;
            }
        }

        /// <summary>
        /// Puts the name and range on the first line and the precision text on the second.
        /// </summary>
        [Ignore]
        public string FullName => $"{this.NameFormated}{Environment.NewLine}{this.PrecisionText}";

        private bool _isFirst;

        [Ignore]
        public bool IsFirst
        {
            get { return this._isFirst; }
            set { SetProperty(ref this._isFirst, value); }
        }

        private bool _isLast;

        [Ignore]
        public bool IsLast
        {
            get { return this._isLast; }
            set { SetProperty(ref this._isLast, value); }
        }

        [Ignore]
        public string NameDecode => Name.Decode();
    }

    [Table("instruments_bands_references")]
    [Preserve(AllMembers = true)]
    public class InstrumentBandReference : Base
    {
        public bool IsAngle { get; set; }

        public string Name { get; set; }

        public decimal Value { get; set; }

        public decimal? MaxErrorMore { get; set; }

        public decimal? MaxErrorLower { get; set; }

        public string InstrumentBandIdentifier { get; set; }

        [Ignore]
        public InstrumentBand InstrumentBand { get; set; }

        public static List<InstrumentBandReference> GetReferencesByBand(SQLiteConnection conn, string bandIdentifier)
        {
            // Returns every matching row in table order, or an empty list if none match. Removed
            // rows are not filtered out here.
            return conn.Table<InstrumentBandReference>().Where(ibr => ibr.InstrumentBandIdentifier == bandIdentifier).ToList();
        }
    }
}
