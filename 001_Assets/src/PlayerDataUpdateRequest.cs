/// <summary>
/// Request carrying player data as a JSON string nested inside the outer request JSON.
/// </summary>
public class PlayerDataUpdateRequest : BaseRequest
{
    public string json;
}
