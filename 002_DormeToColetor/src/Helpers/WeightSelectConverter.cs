/*
 * Maps a true bool to bold font, and anything else, including null or non-bool values, to regular.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DormeTo.Coletor.Helpers
{
    /// <summary>
    /// Bold text for a selected item, regular otherwise.
    /// </summary>
    public class WeightSelectConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool selected && selected ? FontAttributes.Bold : FontAttributes.None;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws when converting back, so the converter suits only one-way bindings.
            throw new NotImplementedException();
        }
    }
}
