using System;


/// <summary>
/// Marked Serializable so field-based serializers can read and write these public fields.
/// </summary>
[Serializable]
public class ServerTimeResponse
{
    /// <summary>
    /// Both values are plain longs; nothing here fixes their unit or epoch.
    /// </summary>
    public long CurrentDateTimeUTCNow;
    public long CurrentDateTimeNow;
}
