/*
 * Converts between a nullable decimal and Entry text with en-US formatting, so the decimal
 * separator is a dot on any device culture. Errors are reported to App Center and give null
 * instead of throwing.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DormeTo.Coletor.Helpers
{
    public class NullableDecimalConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a decimal becomes null here and yields null text.
            decimal? decimalValue = value as decimal?;
            string stringValue = null;
            try
            {
                if (decimalValue.HasValue)
                {
                    stringValue = decimalValue.Value.ToString(new CultureInfo("en-US"));
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return stringValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            var stringValue = value as string;
            decimal? decimalValue = null;
            try
            {
                // Commas become dots, so "3,5" parses as 3.5. Text that still fails, such as empty
                // text, is tracked and returns null.
                stringValue = stringValue.Replace(",", ".");
                decimalValue = decimal.Parse(stringValue, new CultureInfo("en-US"));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return decimalValue;
        }

    }
}
