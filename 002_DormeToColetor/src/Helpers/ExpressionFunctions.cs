/*
 * The functions that FLExpression scripts can call by name (FLExpression.FunctionsType), such as
 * "lst_indexes = getcomb(value, lst)" and "total = sum(at(lst, lst_indexes))". Numbers arrive as
 * double and lists as List<object> (FLExpression converts its parameters before evaluating).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DormeTo.Coletor.Helpers
{
    public static class ExpressionFunctions
    {
        /// <summary>
        /// The elements of list at the given indexes, in the order of the indexes.
        /// </summary>
        public static IList at(IList list, IList<int> indexes)
        {
            var result = new List<object>();
            foreach (var index in indexes ?? new List<int>())
            {
                result.Add(list[index]);
            }
            return result;
        }

        /// <summary>
        /// The sum of the numbers in list.
        /// </summary>
        public static double sum(IList list)
        {
            return list.Cast<object>().Sum(v => Convert.ToDouble(v));
        }

        /// <summary>
        /// The indexes of the fewest elements of list whose sum equals value; empty when no
        /// combination does.
        /// </summary>
        public static List<int> getcomb(double value, IList list)
        {
            var values = list.Cast<object>().Select(v => Convert.ToDouble(v)).ToList();
            for (int size = 1; size <= values.Count; size++)
            {
                var indexes = new List<int>();
                if (FindCombination(values, value, size, 0, indexes))
                {
                    return indexes;
                }
            }
            return new List<int>();
        }

        private static bool FindCombination(List<double> values, double remaining, int size, int start, List<int> indexes)
        {
            if (size == 0)
            {
                return Math.Abs(remaining) <= 1e-9 * Math.Max(1, values.Max(Math.Abs));
            }
            for (int i = start; i <= values.Count - size; i++)
            {
                indexes.Add(i);
                if (FindCombination(values, remaining - values[i], size - 1, i + 1, indexes))
                {
                    return true;
                }
                indexes.RemoveAt(indexes.Count - 1);
            }
            return false;
        }
    }
}
