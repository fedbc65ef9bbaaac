/*
 * A one-way binding converter that is also a markup extension returning itself. It turns an int
 * count into a bool, and ConvertBack throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DormeTo.Coletor.Converters
{
    /// <summary>
    /// True when the count is above zero.
    /// </summary>
    public class CountToVisible : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed int. For example, 3 gives true, while 0 and -1 give false.
            return (int)value > 0;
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
