/*
 * Single-field wrappers that let JsonUtility read a bare bool, int, float or string sent as a data
 * field, since it cannot deserialize a primitive at the top level.
 */
using System;

[Serializable]
public class BoolResponse
{
    public bool data;
}

[Serializable]
public class IntResponse
{
    public int data;
}

[Serializable]
public class FloatResponse
{
    public float data;
}

[Serializable]
public class StringResponse
{
    public string data;
}
