// Stand-in for the Facebook SDK (Facebook.Unity.ILoginResult): the result of a login.
namespace Facebook.Unity
{
    public interface ILoginResult : IResult
    {
    }
}
