/*
 * Turns a bound value into a bool that is true when the value counts as present, for visibility or
 * enabled bindings.
 */
using System;
using Xamarin.Forms;
using System.Globalization;
using System.Collections.Generic;

namespace DormeTo.Coletor.Helpers
{
    public class NullToNotBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case string str:
                    return !string.IsNullOrWhiteSpace(str);
                // Only an exact List<object> is matched here; a List<string> or any other
                // collection goes to the default case and yields true whenever it is non-null.
                case List<object> list:
                    return list.Count > 0;
                default:
                    return value != null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
