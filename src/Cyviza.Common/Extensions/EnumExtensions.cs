using System;
using System.Linq;

namespace Cyviza.Common.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Tests wether the enum variable is equal to any of the given values.
        /// </summary>
        /// <typeparam name="T">Enum type.</typeparam>
        /// <param name="value">Variable to test.</param>
        /// <param name="values">Sequence of values to test.</param>
        /// <returns>true, if value is equal to any of the given values; false, otherwise.</returns>
        public static bool EqualsAny<T>(this T value, params T[] values) where T : System.Enum
        {
            // An empty list gives false and a null array throws. Equality is exact, so flag
            // combinations must match whole.
            return values.Contains(value);
        }
    }
}
