/*
 * A one-way converter and markup extension that turns an EStatusColectValidate value into a
 * localised label text. It pairs with EditStatusVisible, which shows the label only for the two
 * statuses handled here.
 */
using System;
using System.Globalization;
using DormeTo.Coletor.Enums;
using DormeTo.Coletor.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Converters
{
    /// <summary>
    /// The text shown for a duplicate status; other statuses show nothing.
    /// </summary>
    public class StatusToString : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed EStatusColectValidate for this cast.
            switch ((EStatusColectValidate)value)
            {
                case EStatusColectValidate.INSTRUMENT_DUPLICATE:
                    return AppResources.InstrumentDuplicateCode;
                case EStatusColectValidate.COLECT_DUPLICATE:
                    // A collect duplicate shows the resync action text, not a description of the
                    // duplicate.
                    return AppResources.ActionResync;
                default:
                    // Null leaves a bound label with no text for every other status.
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
