/*
 * How far one rect lies within another (see FENRIREXExtensions.Contains): not at all, wholly, or
 * in part.
 */
namespace FENRIREX
{
    public enum RectContainResult
    {
        Outside,
        Inside,
        Partial
    }
}
