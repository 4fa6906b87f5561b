/// <summary>
/// Adds nothing to PopupViewController and behaves the same under a separate type.
/// </summary>
public class TemporaryPopupViewController : PopupViewController
{
}
