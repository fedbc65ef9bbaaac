/*
 * Tests the Conversions unit table and the FLExpression script evaluator. Conversions is checked
 * for factor conversions within one area, for a formula relation that runs a script, and for units
 * it cannot match. FLExpression is checked for statements that run top to bottom, with each result
 * visible to later lines and read back from the result map. It is also checked for if/else with
 * and without braces and for a parse failure.
 */
using System;
using DormeTo.Coletor.Helpers;
using Xunit;

namespace DormeTo.Coletor.Tests
{
    public class FormulaTests
    {
        [Fact]
        public void ConvertWithinAnAreaUsesTheFactor()
        {
            var conversions = new Conversions();

            Assert.Equal(1000m, conversions.Convert(1m, "kPa", "Pa"));
            Assert.True(conversions.HasConversion("kPa", "Pa"));
            Assert.Equal(10m, conversions.Convert(1m, "cN", "mN"));
            Assert.Equal(0.1m, conversions.Convert(1m, "mN", "cN"));
            Assert.Equal(1000m, conversions.Convert(1m, "daN", "cN"));
            // One kilogram-force is 9.80665 N, which is 980.665 cN.
            Assert.Equal(980.665m, conversions.Convert(1m, "kgf", "cN"));
            // One tonne is 10^12 micrograms, so 10^12 µg comes out as exactly 1 t.
            Assert.Equal(1m, conversions.Convert(1000000000000m, "µg", "t"));
        }

        [Fact]
        public void ConvertThroughAFormulaRelationRunsTheScript()
        {
            var conversions = new Conversions();

            // Celsius to Fahrenheit has no plain factor. The relation script from the next line
            // runs with value 100: 100 * 9/5 + 32 = 212.
            Assert.Equal(212m, conversions.Convert(100m, "°C", "°F"));
            Assert.Equal("rs = value * (9 / 5) + 32", conversions.GetRelation("Celsius", "Fahrenheit", null));
        }

        [Fact]
        public void UnknownOrCrossAreaUnitsHaveNoConversion()
        {
            var conversions = new Conversions();
            // The added measurement shares the Force area, but the checks below still expect no
            // conversion for units across areas or for unknown units.
            conversions.Measurements.Add(new Conversions.Measurement(999, Conversions.EArea.Force, "Sem símbolo", null, null));

            Assert.False(conversions.HasConversion("kPa", "°C"));
            Assert.False(conversions.HasConversion("kPa", ""));
            // An unknown target unit leaves the value as it was, so 5 comes back as 5.
            Assert.Equal(5m, conversions.Convert(5m, "kPa", "no-such-unit"));
        }

        [Fact]
        public void ScriptEvaluatesStatementsInOrderWithParameters()
        {
            // Trace with value 3: a = 6; 'offset' is not set, so param falls back to its default 1
            // and b = 7; hasparam('missing') is false.
            var expression = new FLExpression("a = value * 2\r\nb = a + param('offset', 1)\r\nc = hasparam('missing')");
            expression.Parameters["value"] = 3m;

            var results = expression.Evaluate();

            Assert.Equal(6d, Convert.ToDouble(results["a"]));
            Assert.Equal(7d, Convert.ToDouble(results["b"]));
            Assert.Equal(false, results["c"]);
        }

        [Fact]
        public void IfBranchSkipsTheStatementWhenFalse()
        {
            // With value 5 the condition is false, so only the one statement after the if is
            // skipped: x stays 1 and y = 1.
            var expression = new FLExpression("x = 1\r\nif (value > 10)\r\nx = 2\r\ny = x");
            expression.Parameters["value"] = 5;

            var results = expression.Evaluate();

            Assert.Equal(1d, Convert.ToDouble(results["y"]));

            // Value 5: the braced block is skipped and else sets x = 3. The second if is false, so
            // x = 4 is skipped and y = 3.
            var braced = new FLExpression("if (value > 10) {\r\nx = 2\r\n} else\r\nx = 3\r\nif (value > 10)\r\nx = 4\r\ny = x");
            braced.Parameters["value"] = 5;
            Assert.Equal(3d, Convert.ToDouble(braced.Evaluate()["y"]));
            // The braceless else still pairs with the first if, so x = 3. Then 5 < 10 is true, so
            // x = 4 and y = 4.
            var braceless = new FLExpression("if (value > 10)\r\nx = 2\r\nelse\r\nx = 3\r\nif (value < 10)\r\nx = 4\r\ny = x");
            braceless.Parameters["value"] = 5;
            Assert.Equal(4d, Convert.ToDouble(braceless.Evaluate()["y"]));
        }

        [Fact]
        public void ABadScriptFails()
        {
            var bad = new FLExpression("a = (1 +");
            // xUnit's Assert.Throws<Exception> matches only the exact type, so the unbalanced
            // parenthesis must raise a plain Exception and not a subclass.
            Assert.Throws<Exception>(() => bad.Evaluate());
        }
    }
}
