/*
 * Converts decimal values between units of measure, where each unit is a Measurement with an area
 * and a Relations map keyed by target Id. Every public entry point resolves both unit strings
 * through GetMeasurement, optionally limited to one EArea. It then looks up the first unit's
 * relation to the second. Convert hands that relation to GetResultValue, which applies a factor, a
 * formula or a keyed sub-relation; HasConversion and GetRelation only report whether a relation
 * exists or what it is. Units that cannot be resolved, or a missing relation, leave the value
 * unchanged rather than failing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DormeTo.Coletor.Helpers
{
    public partial class Conversions
    {
        #region Methods

        /// <summary>
        /// No area filter is applied, so the first matching unit of any area is used.
        /// </summary>
        public decimal Convert(decimal value, string un1, string un2)
        {
            return Convert(value, un1, un2, (EArea?)null);
        }

        public decimal Convert(decimal value, string un1, string un2, string area)
        {
            // Enum.Parse ignores case here but throws on a name that is not in EArea; a null or
            // empty area means no filter.
            var e = string.IsNullOrEmpty(area) ? null : (EArea?)Enum.Parse(typeof(EArea), area, true);

            return Convert(value, un1, un2, e);
        }

        public decimal Convert(decimal value, string un1, string un2, EArea? area, string relationKey = null)
        {
            // Empty units or identical strings return before any lookup, so "kg" to "kg" returns
            // the value untouched.
            if (string.IsNullOrEmpty(un1) || string.IsNullOrEmpty(un2) || un1 == un2)
            {
                return value;
            }

            var m1 = GetMeasurement(un1, area);
            var m2 = GetMeasurement(un2, area);

            // Only m1's Relations are consulted, so converting B to A needs its own entry on B; a
            // reverse factor is never derived.
            if (m1 == null || m2 == null || !m1.Relations.ContainsKey(m2.Id))
            {
                return value;
            }

            // relationKey matters only when the stored relation is a dictionary.
            return GetResultValue(m1.Relations[m2.Id], value, relationKey);
        }


        public bool HasConversion(string un1, string un2)
        {
            return HasConversion(un1, un2, (EArea?)null);
        }

        public bool HasConversion(string un1, string un2, string area)
        {
            var e = string.IsNullOrEmpty(area) ? null : (EArea?)Enum.Parse(typeof(EArea), area, true);

            return HasConversion(un1, un2, e);
        }

        public bool HasConversion(string un1, string un2, EArea? area)
        {
            if (string.IsNullOrEmpty(un1) || string.IsNullOrEmpty(un2))
            {
                return false;
            }

            // Identical strings count as convertible even if no Measurement matches them.
            if (un1 == un2)
            {
                return true;
            }

            var m1 = GetMeasurement(un1, area);
            var m2 = GetMeasurement(un2, area);

            if (m1 == null || m2 == null || !m1.Relations.ContainsKey(m2.Id))
            {
                return false;
            }

            return true;
        }

        public object GetRelation(string un1, string un2, EArea? area)
        {
            if (string.IsNullOrEmpty(un1) || string.IsNullOrEmpty(un2))
            {
                return false;
            }

            if (un1 == un2)
            {
                return null;
            }

            var m1 = GetMeasurement(un1, area);
            var m2 = GetMeasurement(un2, area);

            return GetRelation(m1, m2);
        }

        public object GetRelation(Measurement m1, Measurement m2)
        {
            // The same Id means no relation is needed, and null is returned as if none existed.
            if (m1 == null || m2 == null || m1.Id == m2.Id)
            {
                return null;
            }

            if (!m1.Relations.ContainsKey(m2.Id))
            {
                return null;
            }

            return m1.Relations[m2.Id];
        }

        private decimal GetResultValue(object relation, decimal value, string relationKey = null)
        {
            if (relation == null)
            {
                // A null relation acts as identity.
                return value;
            }

            if (relation.IsNumber())
            {
                // A numeric relation is a multiplier: a factor of 1000 turns 2.5 into 2500.
                return value * System.Convert.ToDecimal(relation);
            }
            else if (relation is string)
            {
                // String relations are formulas evaluated with the input bound to the parameter
                // named value; the last evaluation result is taken, so a multi-step formula must
                // end with the converted amount.
                var formula = new FLExpression(System.Convert.ToString(relation));
                formula.Parameters["value"] = value;

                return System.Convert.ToDecimal(formula.Evaluate().Last().Value);
            }
            else if (relation is Dictionary<string, object>)
            {
                var rl = relation as Dictionary<string, object>;
                if (string.IsNullOrEmpty(relationKey))
                {
                    return value;
                }

                // The chosen entry is resolved recursively without a key, so it must be a number
                // or a formula; a nested dictionary yields the input value unchanged, and a key
                // absent from rl throws KeyNotFoundException.
                return GetResultValue(rl[relationKey], value);
            }

            return value;
        }

        /// <summary>
        /// Runs up to four passes over Measurements, each looser than the last, and stops at the
        /// first pass that finds a unit; within a pass the first match in list order wins, so an
        /// exact match beats a case-insensitive one anywhere in the list.
        /// </summary>
        private Measurement GetMeasurement(string un, EArea? area)
        {
            // First pass: exact, case-sensitive match on Name, any Symbol or any
            // AlternativeSymbol; Symbols may be null, hence the comparison with true.
            var result = Measurements.FirstOrDefault(m => (m.Name == un || m.Symbols?.Any(s => s == un) == true || m.AlternativeSymbols.Any(s => s == un)) &&
                                                     (area == null || m.Area == area));

            if (result == null)
            {
                // Second pass trims and lower-cases both sides, so " KG" finds "kg".
                result = Measurements.FirstOrDefault(m => (m.Name.Trim().ToLower() == un.Trim().ToLower() || m.Symbols?.Any(s => s.Trim().ToLower() == un.Trim().ToLower()) == true ||
                                                      m.AlternativeSymbols.Any(s => s.Trim().ToLower() == un.Trim().ToLower()))
                                                      && (area == null || m.Area == area));
            }

            if (result == null)
            {
                // Third pass also applies WithoutAccents to both sides before comparing.
                result = Measurements.FirstOrDefault(m => (m.Name.Trim().WithoutAccents().ToLower() == un.Trim().WithoutAccents().ToLower() || m.Symbols?.Any(s => s.Trim().WithoutAccents().ToLower() == un.Trim().WithoutAccents().ToLower()) == true ||
                                                      m.AlternativeSymbols.Any(s => s.Trim().WithoutAccents().ToLower() == un.Trim().WithoutAccents().ToLower()))
                                                      && (area == null || m.Area == area));
            }

            if (result == null)
            {
                // Last pass applies Replace with the same separator list to both sides instead of
                // trimming, so spellings that differ only in those separators can still match.
                result = Measurements.FirstOrDefault(m => (m.Name.Replace(new string[] { " ", ".", "-", "" }).WithoutAccents().ToLower() == un.Replace(new string[] { " ", ".", "-", "" }).WithoutAccents().ToLower() ||
                                                     m.Symbols?.Any(s => s.Replace(new string[] { " ", ".", "-", "" }).WithoutAccents().ToLower() == un.Replace(new string[] { " ", ".", "-", "" }).WithoutAccents().ToLower()) == true ||
                                                     m.AlternativeSymbols.Any(s => s.Replace(new string[] { " ", ".", "-", "" }).WithoutAccents().ToLower() == un.Replace(new string[] { " ", ".", "-", "" }).WithoutAccents().ToLower()))
                                                     && (area == null || m.Area == area));
            }

            return result;
        }

        #endregion

        public enum EArea
        {
            Pressure,
            Mass,
            Distance,
            Temperature,
            Force,
            ElectricCurrent,
            ElectricVoltage,
            ElectricResistance,
            ElectricCharge,
            Time,
            Frequence,
            EnergyPower,
            Volume,
            Torque,
            FlowRate
        }

        public class Measurement
        {
            #region Fields and Properties

            public int Id { get; set; }

            public EArea Area { get; set; }

            public string Name { get; set; }

            public string[] Symbols { get; set; }

            public string[] AlternativeSymbols { get; set; }

            /// <summary>
            /// Keyed by the target Measurement's Id; values may be a number, a formula string or a
            /// Dictionary&lt;string, object&gt; of those, as GetResultValue interprets them.
            /// </summary>
            public Dictionary<int, object> Relations { get; set; }

            #endregion

            #region Constructors

            public Measurement(int id, EArea area, string name, string[] symbols, string[] alternativeSymbols)
            {
                Id = id;
                Area = area;
                Name = name;
                Symbols = symbols;
                // AlternativeSymbols defaults to empty so the lookups can enumerate it without a
                // null check; Symbols stays null if given null.
                AlternativeSymbols = alternativeSymbols ?? new string[] { };

                // Relations start empty; a unit with no entries converts to nothing.
                Relations = new Dictionary<int, object>();
            }

            #endregion

            public override string ToString()
            {
                // Shows the symbols when present, otherwise falls back to Name.
                if (this.Symbols != null)
                {
                    return Symbols.Concat(s => s, ", ");
                }
                else
                {
                    return this.Name;
                }
            }
        }
    }
}
