/*
 * Extension and static helpers for joining projected values into one separated string, SHA-256
 * hashing to Base64, case-insensitive regex matching and replacing #(#n#)# markers with the
 * character whose code is n. Decode uses IsMatch to find the markers.
 */
using PCLCrypto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace DormeTo.Coletor.Helpers
{
    public static class Extensions
    {
        public static string Concat<T>(this IEnumerable<T> lst, Func<T, object> valueFunction
            , string separator = ", ", string format = null, string defaultValue = null, bool distinct = true)
        {
            // Null or empty input returns defaultValue.
            if (lst is null || lst.Count() == 0)
            {
                return defaultValue;
            }
            List<object> lstValues;
            if (distinct)
            {
                // Distinct compares the projected objects before they become text, so equal values
                // appear once.
                lstValues = lst.Select(item => valueFunction(item)).Distinct().ToList();
            }
            else
            {
                lstValues = lst.Select(item => valueFunction(item)).ToList();
            }
            StringBuilder strReturn = new StringBuilder();
            foreach (object item in lstValues)
            {
                var str = Convert.ToString(item);
                // Values whose text is null or empty are skipped together with their separator.
                if (!string.IsNullOrEmpty(str))
                {
                    // A format such as "N2" is applied as "{0:N2}", and every appended value ends
                    // with the separator.
                    strReturn.Append(string.IsNullOrEmpty(format) ? str + separator : string.Format("{0:" + format + "}", item) + separator);
                }
            }

            // The trailing separator is cut off, so values 1 and 2 with ", " build "1, 2, " and
            // return "1, 2".
            return !string.IsNullOrEmpty(strReturn.ToString()) ?
                strReturn.Remove(strReturn.Length - separator.Length, separator.Length).ToString() : null;
        }

        public static IEnumerable<T> Distinct<T, TKey>(this IEnumerable<T> lst, Func<T, TKey> keySelector)
        {
            // The first item of each key is kept, in the input order.
            return lst.GroupBy(keySelector).Select(group => group.First());
        }

        public static string SHA256Encrypt(string data)
        {
            byte[] dataBytes = Encoding.UTF8.GetBytes(data);
            // The UTF-8 bytes are hashed with SHA-256, and the 32-byte digest comes back as 44
            // Base64 characters.
            return Convert.ToBase64String(WinRTCrypto.HashAlgorithmProvider.OpenAlgorithm(HashAlgorithm.Sha256).HashData(dataBytes));
        }

        public static int ToInt32(this object obj)
        {
            return Convert.ToInt32(obj);
        }

        public static bool IsMatch(this string str, string pattern)
        {
            // Null or empty text counts as no match and never reaches Regex.IsMatch.
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }
            return Regex.IsMatch(str, pattern, RegexOptions.IgnoreCase);
        }

        public static bool IsNumber(this object obj)
        {
            return obj is sbyte || obj is byte || obj is short || obj is ushort || obj is int || obj is uint
                || obj is long || obj is ulong || obj is float || obj is double || obj is decimal;
        }

        public static string WithoutAccents(this string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            var normalized = str.Normalize(NormalizationForm.FormD);
            var builder = new StringBuilder();
            foreach (var c in normalized)
            {
                if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) != System.Globalization.UnicodeCategory.NonSpacingMark)
                {
                    builder.Append(c);
                }
            }
            return builder.ToString().Normalize(NormalizationForm.FormC);
        }

        public static string Replace(this string str, string[] oldValues)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            foreach (var oldValue in oldValues.Where(v => !string.IsNullOrEmpty(v)))
            {
                str = str.Replace(oldValue, string.Empty);
            }
            return str;
        }

        public static bool ContainsAny(this string str, string[] values)
        {
            return !string.IsNullOrEmpty(str) && values.Any(v => str.Contains(v));
        }

        public static string Decode(this string obj)
        {
            if (string.IsNullOrEmpty(obj))
            {
                return obj;
            }
            // Matches "#(#", one or more digits, then "#)#".
            var pattern = @"#\({1}#\d+#\){1}#";
            if (!obj.IsMatch(pattern))
            {
                return obj;
            }
            var str = obj;
            // Each pass replaces the first marker; for "x#(#65#)#y", startIndex 1 and endIndex 6
            // give the digits Substring(4, 2), and the 8-character marker at index 1 is swapped
            // for the character with that code.
            while (str.IsMatch(pattern))
            {
                int startIndex = str.IndexOf("#(#");
                int endIndex = str.IndexOf("#)#");
                var intCharCode = Convert.ToInt32(str.Substring(startIndex + 3, endIndex - (startIndex + 3)));
                str = str.Remove(startIndex, endIndex - startIndex + 3);
                str = str.Insert(startIndex, Convert.ToString((char)intCharCode));
            }
            return str;
        }
    }
}
