/*
 * Computes Student's t coverage factors numerically rather than reading them from stored tables.
 * Each level wrapper calls GetCoverageFactor, which bisects on t. Each bisection step asks
 * IncompleteBeta for the two-sided tail probability. IncompleteBeta builds its result from
 * LogGamma and ContinuedFraction. Nothing is cached, so every call repeats the whole search.
 */
using System;

namespace DormeTo.Coletor.Helpers
{
    /// <summary>
    /// The coverage factors of getStudent: the two-sided Student's t quantile for each confidence
    /// level and effective degrees of freedom, rounded to two decimals as in the usual tables.
    /// </summary>
    public static partial class Student
    {
        /// <summary>
        /// Each wrapper passes only its fixed level: 6827 stands for 0.6827, 9545 for 0.9545, 9990
        /// for 0.999 and 9999 for 0.9999.
        /// </summary>
        private static decimal getStudent68(Int64 veff) => GetCoverageFactor(0.68, veff);

        private static decimal getStudent6827(Int64 veff) => GetCoverageFactor(0.6827, veff);

        private static decimal getStudent70(Int64 veff) => GetCoverageFactor(0.70, veff);

        private static decimal getStudent80(Int64 veff) => GetCoverageFactor(0.80, veff);

        private static decimal getStudent90(Int64 veff) => GetCoverageFactor(0.90, veff);

        private static decimal getStudent95(Int64 veff) => GetCoverageFactor(0.95, veff);

        private static decimal getStudent9545(Int64 veff) => GetCoverageFactor(0.9545, veff);

        private static decimal getStudent99(Int64 veff) => GetCoverageFactor(0.99, veff);

        private static decimal getStudent9990(Int64 veff) => GetCoverageFactor(0.999, veff);

        private static decimal getStudent9999(Int64 veff) => GetCoverageFactor(0.9999, veff);

        /// <summary>
        /// The t for which P(|T| &lt;= t) equals the level, found by bisection on the tail
        /// probability I(v / (v + t²); v/2, 1/2).
        /// </summary>
        private static decimal GetCoverageFactor(double level, Int64 veff)
        {
            double v = veff;
            // The tail probability falls as t grows, so bisection between 0 and 1e6 converges.
            // After 200 halvings the bracket is far below the two-decimal rounding. For example,
            // level 0.95 with veff 10 settles near 2.228 and returns 2.23.
            double low = 0, high = 1e6;
            for (int i = 0; i < 200; i++)
            {
                double t = (low + high) / 2;
                // A tail above 1 - level means t is still too small, so the lower bound moves up.
                // With veff 0 the argument is always 0, IncompleteBeta returns 0, and the result
                // is 0.
                if (IncompleteBeta(v / (v + t * t), v / 2, 0.5) > 1 - level)
                    low = t;
                else
                    high = t;
            }
            // Math.Round on decimal rounds midpoints to even.
            return Math.Round((decimal)((low + high) / 2), 2);
        }

        private static double IncompleteBeta(double x, double a, double b)
        {
            if (x <= 0) return 0;
            if (x >= 1) return 1;
            // front is x^a (1-x)^b divided by the beta function, computed in logarithms so large
            // parameters do not overflow.
            double front = Math.Exp(LogGamma(a + b) - LogGamma(a) - LogGamma(b) + a * Math.Log(x) + b * Math.Log(1 - x));
            // Below this point the continued fraction converges quickly. Above it, the symmetry
            // I_x(a,b) = 1 - I_(1-x)(b,a) swaps the arguments instead.
            if (x < (a + 1) / (a + b + 2))
                return front * ContinuedFraction(x, a, b) / a;
            return 1 - front * ContinuedFraction(1 - x, b, a) / b;
        }

        private static double ContinuedFraction(double x, double a, double b)
        {
            const double tiny = 1e-300;
            double c = 1, d = 1 - (a + b) * x / (a + 1);
            // tiny replaces a near-zero denominator so the running products never divide by zero.
            d = 1 / (Math.Abs(d) < tiny ? tiny : d);
            double f = d;
            for (int m = 1; m <= 300; m++)
            {
                for (int step = 0; step < 2; step++)
                {
                    // Even and odd steps use the two alternating numerator forms of the beta
                    // continued fraction for the same m.
                    double numerator = step == 0
                        ? m * (b - m) * x / ((a + 2 * m - 1) * (a + 2 * m))
                        : -(a + m) * (a + b + m) * x / ((a + 2 * m) * (a + 2 * m + 1));
                    d = 1 + numerator * d;
                    d = 1 / (Math.Abs(d) < tiny ? tiny : d);
                    c = 1 + numerator / c;
                    if (Math.Abs(c) < tiny) c = tiny;
                    f *= c * d;
                }
                // Stops once a full step changes f by less than 1e-15 relative, or after 300
                // steps.
                if (Math.Abs(c * d - 1) < 1e-15) break;
            }
            return f;
        }

        private static double LogGamma(double x)
        {
            double[] coefficients = { 76.18009172947146, -86.50532032941677, 24.01409824083091, -1.231739572450155, 0.1208650973866179e-2, -0.5395239384953e-5 };
            double y = x, tmp = x + 5.5;
            tmp -= (x + 0.5) * Math.Log(tmp);
            double series = 1.000000000190015;
            foreach (var coefficient in coefficients)
                series += coefficient / ++y;
            // Expects positive x; y steps through x+1 to x+6 for the six series terms.
            return -tmp + Math.Log(2.5066282746310005 * series / x);
        }
    }
}
