/*
 * Prefix test used for identifiers ("CH_", "RI_", "UCL_" ...): an ordinal comparison, false when
 * either string is null.
 */
using System;

namespace StringExt
{
    public static class StringUtil
    {
        public static bool StartsWithFast(this string value, string prefix)
        {
            if (value == null || prefix == null)
            {
                return false;
            }
            return value.StartsWith(prefix, StringComparison.Ordinal);
        }
    }
}
