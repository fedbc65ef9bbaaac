/*
 * Wraps one instrument for a detail view. It exposes the model, supplier and sector names, falling
 * back to a localized "not informed" text when a reference is null, and marks the first and last
 * of the instrument's bands.
 */
using System.Linq;
using Microsoft.AppCenter.Crashes;
using DormeTo.Coletor.Helpers;
using DormeTo.Coletor.Model;
using DormeTo.Coletor.Resources;

namespace DormeTo.Coletor.ViewModels
{


    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class ShowInstrumentDataViewModel : BaseViewModel
    {
        Instrument _instrument;

        public Instrument Instrument
        {
            get => _instrument;
            set => SetProperty(ref _instrument, value);
        }

        /// <summary>
        /// Model, Manufacturer and Sector read Instrument directly and raise no change
        /// notifications of their own.
        /// </summary>
        public string Model
        {
            get
            {
                if (Instrument.InstrumentModel == null)
                    return AppResources.NotInformed;

                return Instrument.InstrumentModel.Name;
            }
        }

        public string Manufacturer
        {
            get
            {
                if (Instrument.Supplier == null)
                    return AppResources.NotInformed;

                return Instrument.Supplier.Name;
            }
        }

        public string Sector
        {
            get
            {
                if (Instrument.CurrentSector == null)
                    return AppResources.NotInformed;

                return Instrument.CurrentSector.Name;
            }
        }

        public ShowInstrumentDataViewModel(Instrument instrument)
        {
            Instrument = instrument;

            // Null or empty band lists are skipped because First and Last throw on an empty
            // sequence; a single band gets both flags.
            if (Instrument.InstrumentBands != null && Instrument.InstrumentBands.Any())
            {
                Instrument.InstrumentBands.First().IsFirst = true;
                Instrument.InstrumentBands.Last().IsLast = true;
            }            
        }
    }
}
