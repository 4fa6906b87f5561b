using System;
using System.Collections.Generic;

namespace Opencoding.AssetUpgrader
{

/// <summary>
/// Comparer for version-like strings like 1.0.5
/// Only numeric values possible, since string comparison can't handle i.e. "10" < "5".
/// Non-numeric parts count as 0.
/// </summary>
public class VersionComparer : IComparer<string>
{
	public static int CompareVersions(string primary, string secondary)
	{
		if ( primary == null || secondary == null )
		{
			return 1;
		}

		string[] seg1 = primary.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
		string[] seg2 = secondary.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

		// shorter one decides the "decimal place" for this comparison
		int len = (seg1.Length > seg2.Length ? seg2.Length : seg1.Length);

		for ( int i = 0; i < len; i++ )
		{
			int val1;
			int val2;

			int.TryParse(seg1[i], out val1);
			int.TryParse(seg2[i], out val2);

			if ( val1 > val2 )
			{
				return 1; // first version is higher
			}

			if ( val1 < val2 )
			{
				return -1; // second version is higher
			}

			// if val1 == val2, the parts are equal and the loop continues into the next "decimalplace"
		}

		// If we get here, the versions agree in all places that exist in both,
		// so they are treated as equal.

		return 0;
	}

	public int Compare(string primary, string secondary)
	{
		return CompareVersions(primary, secondary);
	}
}
}
