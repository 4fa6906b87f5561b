/*
 * Paged level list request choosing a list type, New or TopRated, with Unknown as the zero
 * default.
 */
using System;

[Serializable]
public class ListLevelRequest : BaseRequest
{
    public enum ListRequestType
    {
        Unknown = 0,
        New,
        TopRated
    }

    public int Page;
	public ListRequestType ListType;
    public string AppVersion;
}
