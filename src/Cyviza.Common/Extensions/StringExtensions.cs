using System;

namespace Cyviza.Common.Extensions
{
    public static class StringExtensions
    {
#if !NET5_0_OR_GREATER
        public static bool Contains(this string source, string toCheck, StringComparison comp)
        {
            return source.IndexOf(toCheck, comp) >= 0;
        }
#endif
    }
}
