/*
 * Strict comparisons of two DateTime values under readable names, in two synonymous pairs. Older
 * and earlier mean self comes before candidate; younger and later mean after. Equal values give
 * false for all four.
 */
using System;

namespace Cyviza.Common.Extensions
{
    public static class DateTimeExtensions
    {
        public static bool IsOlderThan(this DateTime self, DateTime candidate)
        {
            return self < candidate;
        }

        public static bool IsYoungerThan(this DateTime self, DateTime candidate)
        {
            return self > candidate;
        }

        public static bool IsEarlierThan(this DateTime self, DateTime candidate)
        {
            return self < candidate;
        }

        public static bool IsLaterThan(this DateTime self, DateTime candidate)
        {
            return self > candidate;
        }
    }
}
