/*
 * A one-way converter and markup extension that turns an EStatusColectValidate value into
 * visibility. It matches the two statuses for which StatusToString returns a text.
 */
using System;
using System.Globalization;
using DormeTo.Coletor.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Converters
{
    /// <summary>
    /// True for the duplicate statuses, the ones the user has to review.
    /// </summary>
    public class EditStatusVisible : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var status = (EStatusColectValidate)value;
            // Every status other than these two gives false. The value must be a boxed
            // EStatusColectValidate.
            return status == EStatusColectValidate.INSTRUMENT_DUPLICATE || status == EStatusColectValidate.COLECT_DUPLICATE;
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
