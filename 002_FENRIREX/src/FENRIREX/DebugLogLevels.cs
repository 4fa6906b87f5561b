/*
 * How much FENRIREXDebug passes on to the log, in increasing order. The default, mediumLog, passes
 * errors, exceptions and messages marked as normal; fullLog passes everything, noLog nothing.
 */
namespace FENRIREX
{
    public enum DebugLogLevels
    {
        noLog = -1,
        mediumLog = 0,
        fullLog = 1
    }
}
