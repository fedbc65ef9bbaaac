using System;

namespace LorleLix.Tools
{
    public static class StringExtensions
    {
        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }
    }

    public static class Converter
    {
        /// <summary>
        /// True for true, for a non-zero number and for the texts "true" and "1"; false for null and
        /// everything else.
        /// </summary>
        public static bool ToBoolean(object value)
        {
            if (value == null)
            {
                return false;
            }
            if (value is bool b)
            {
                return b;
            }
            var text = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture).Trim();
            if (bool.TryParse(text, out var parsed))
            {
                return parsed;
            }
            return double.TryParse(text, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var number) && number != 0;
        }
    }
}
