/*
 * The axis a ScrollRect scrolls along, as ScrollRectExtensions.GetDirection reports it.
 */
namespace FENRIREX
{
    public enum ScrollRectDirection
    {
        Vertical,
        Horizontal,
        Both
    }
}
