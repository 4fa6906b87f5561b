/*
 * StringUtil.StartsWithFast for an ObscuredString, tested on its plain value.
 */
using CodeStage.AntiCheat.ObscuredTypes;

namespace StringExt
{
    public static class ObscuredStringUtil
    {
        public static bool StartsWithFast(this ObscuredString value, string prefix)
        {
            string plainValue = value;
            return StringUtil.StartsWithFast(plainValue, prefix);
        }
    }
}
