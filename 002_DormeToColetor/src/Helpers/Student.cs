/*
 * Picks a coefficient for a confidence level, given as a percentage, and an effective
 * degrees-of-freedom count by passing veff to the getStudent method for that level; unlisted
 * levels use the 95.45 method.
 */
using System;
namespace DormeTo.Coletor.Helpers
{
    public static partial class Student
    {
        public static decimal getStudent(decimal confidenceLevel, Int64 veff)
        {
            // A veff of zero or below returns 1 without checking the confidence level.
            if (veff < 1)
                return System.Decimal.One;
            else
            {
                // Decimal equality ignores trailing zeros, so 68.00m matches here, but 68.2m
                // matches no branch.
                if (confidenceLevel == 68)
                {
                    return getStudent68(veff);
                }
                else if (confidenceLevel == 68.27m)
                {
                    return getStudent6827(veff);
                }
                else if (confidenceLevel == 70)
                {
                    return getStudent70(veff);
                }
                else if (confidenceLevel == 80)
                {
                    return getStudent80(veff);
                }
                else if (confidenceLevel == 90)
                {
                    return getStudent90(veff);
                }
                else if (confidenceLevel == 95)
                {
                    return getStudent95(veff);
                }
                else if (confidenceLevel == 95.45m)
                {
                    return getStudent9545(veff);
                }
                else if (confidenceLevel == 99)
                {
                    return getStudent99(veff);
                }
                else if (confidenceLevel == 99.9m)
                {
                    return getStudent9990(veff);
                }
                else if (confidenceLevel == 99.99m)
                {
                    return getStudent9999(veff);
                }
                else
                {
                    // Any other level, such as 97 or 95.4, is handled as 95.45 rather than
                    // rejected.
                    return getStudent9545(veff);
                }
            }

        }
    }
}
