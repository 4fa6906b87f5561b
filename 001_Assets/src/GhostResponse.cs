/*
 * Response holding ghost data as one JSON-formatted string.
 */
using System;

[Serializable]
public class GhostResponse
{
    public string JSONGhostData;
}
