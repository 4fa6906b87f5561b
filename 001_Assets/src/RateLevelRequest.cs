/*
 * Request rating a level, identified by its UCL key, up or down.
 */
using System;

[Serializable]
public class RateLevelRequest : BaseRequest
{
    public string UCLKey;
    public bool IsRatedUp;
}
