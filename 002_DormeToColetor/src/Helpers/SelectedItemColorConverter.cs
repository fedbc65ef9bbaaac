/*
 * Maps a bool selection flag to a background colour: the app's AccentHighLight resource when true,
 * white when false.
 */
using System;
using Xamarin.Forms;
using System.Globalization;

namespace DormeTo.Coletor.Helpers
{
    public class SelectedItemColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed bool, since the cast throws on null or other types, and
            // the AccentHighLight resource must be a Color.
            return (bool)value ? (Color)Application.Current.Resources["AccentHighLight"] : Color.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
