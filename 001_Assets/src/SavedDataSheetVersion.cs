/*
 * Stores a saved sheet version number and identifier, the identifier starting empty.
 */
using System;

[Serializable]
public class SavedDataSheetVersion
{
	public int SavedVersion;
	public string Identifier = string.Empty;
}
