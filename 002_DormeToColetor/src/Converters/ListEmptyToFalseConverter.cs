/*
 * A one-way converter and markup extension that reports whether a bound sequence has at least one
 * item.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Converters
{
    /// <summary>
    /// False for a null or empty list.
    /// </summary>
    public class ListEmptyToFalseConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any stops at the first item. A string is IEnumerable, so "ab" gives true, and a
            // non-enumerable value such as an int gives false.
            return value is IEnumerable list && list.Cast<object>().Any();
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
