/*
 * Metadata for one UCL (id, creator, rating score, UTC timestamp as a long, app version) plus a
 * wrapper listing several of them.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UCLViewResponse
{
    public string UclId;
    public string CreatorId;
    public int RatingScore;
    public long TimeStampUTC;
    public string AppVersion;
}

[Serializable]
public class UCLViewsResponse
{
    public List<UCLViewResponse> views;
}
