/// <summary>
/// Login request carrying an access token alongside the inherited login token.
/// </summary>
public class LoginRequest : BaseRequest
{
    public string access_token;
}
