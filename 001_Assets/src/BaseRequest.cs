/*
 * Request base classes: every request carries a login token, the body is the request serialized to
 * JSON, and URL parameters form a query string that subclasses extend with a data value.
 */
using System;

[Serializable]
public class BaseRequest
{
    public string LoginToken = String.Empty;
    
    /// <summary>
    /// The request method is not used; JsonUtility serializes the runtime type's public fields, so
    /// subclass fields are included.
    /// </summary>
    public static string GetDataString(HttpRequestMethod requestMethod, BaseRequest request)
    {
        return UnityEngine.JsonUtility.ToJson(request);
    }

    public virtual string GetUrlParameterString(HttpRequestMethod requestMethod)
    {
        return string.Format("?LoginToken={0}", LoginToken);
    }
}

[Serializable]
public class StringRequest : BaseRequest
{
    public string data;

    public override string GetUrlParameterString(HttpRequestMethod requestMethod)
    {
        // Null data becomes empty and is percent-encoded, so "a b&c" is sent as a%20b%26c.
        return string.Format("?LoginToken={0}&data={1}", LoginToken, Uri.EscapeDataString(data ?? String.Empty));
    }
}

[Serializable]
public class IntRequest : BaseRequest
{
    public int data;

    public override string GetUrlParameterString(HttpRequestMethod requestMethod)
    {
        return string.Format("?LoginToken={0}&data={1}", LoginToken, data.ToString());
    }
}
