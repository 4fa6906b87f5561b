// Stand-in for the Facebook SDK (Facebook.Unity.IGraphResult): the result of a Graph API call.
using UnityEngine;

namespace Facebook.Unity
{
    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }
}
