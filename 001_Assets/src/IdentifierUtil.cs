/*
 * Classifies identifiers by prefix, using StartsWithFast: "CH_" marks a character and "RI_" a
 * ride.
 */
using StringExt;

public class IdentifierUtil
{
    public static bool IsCharacterId(string inputString)
    {
        return inputString.StartsWithFast("CH_");
    }

    public static bool IsRideId(string inputString)
    {
        return inputString.StartsWithFast("RI_");
    }
}
