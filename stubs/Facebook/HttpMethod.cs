// Stand-in for the Facebook SDK (Facebook.Unity.HttpMethod): the Graph request method.
namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET
    }
}
