/*
 * Formats a seconds value as MM:SS, MM:SS.ZZ or HH:MM:SS by writing digits into static
 * StringBuilders that already hold the separators. All three methods share the cached seconds and
 * minutes strings, so a unit is reformatted only when its value differs from the last call of any
 * method. Each call returns a new string from ToString while the builders are overwritten in
 * place.
 */
using System.Text;
using UnityEngine;

public class TimeToStringUtil : MonoBehaviour
{
    /// <summary>
    /// These hold the D2 text of the matching previous* values and stay in step with them.
    /// </summary>
    private static string cachedHoursString;
    private static string cachedMinutesString;
    private static string cachedSecondsString;

    /// <summary>
    /// Starting at -1 forces the first call to fill the caches, since negative input is clamped to
    /// 0.
    /// </summary>
    private static int previousHours = -1;
    private static int previousMinutes = -1;
    private static int previousSeconds = -1;

    /// <summary>
    /// The separators are preset, so only the digit positions 0, 1, 3, 4, 6 and 7 are ever written.
    /// </summary>
    private static StringBuilder timeStringBuilderHHMMSS = new StringBuilder("00:00:00");
    private static StringBuilder timeStringBuilderMMSS = new StringBuilder("00:00");
    private static StringBuilder timeStringBuilderMMSSZZ = new StringBuilder("00:00.00");

    /// <summary>
    /// Maps a digit 0–9 to its char, so hundredths are written without building a string.
    /// </summary>
    private static char[] numbers = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
    
    private const string D2 = "D2";

    public static string SecondsToStringMMSS(float timeInSeconds)
    {
        if(timeInSeconds < 0)
        {
            timeInSeconds = 0;
        }
        // For 125 s: minutes 2, seconds 5, giving "02:05". Minutes are not wrapped at 60, and only
        // the first two characters of their D2 text are copied.
        int minutes = (int)(timeInSeconds / 60);
        // Casting before % drops the fraction, so 59.9 s gives 59.
        int seconds = (int)(timeInSeconds) % 60;

        if (previousSeconds != seconds)
        {
            previousSeconds = seconds;
            cachedSecondsString = previousSeconds.ToString(D2);
        }
        if (previousMinutes != minutes)
        {
            previousMinutes = minutes;
            cachedMinutesString = previousMinutes.ToString(D2);
        }

        // Index 2 keeps the preset ':' and is skipped.
        timeStringBuilderMMSS[0] = cachedMinutesString[0];
        timeStringBuilderMMSS[1] = cachedMinutesString[1];

        timeStringBuilderMMSS[3] = cachedSecondsString[0];
        timeStringBuilderMMSS[4] = cachedSecondsString[1];

        return timeStringBuilderMMSS.ToString();
    }

    public static string SecondsToStringMMSSZZ(float timeInSeconds)
    {
        if (timeInSeconds < 0)
        {
            timeInSeconds = 0;
        }
        int minutes = (int)(timeInSeconds / 60);
        int seconds = (int)(timeInSeconds) % 60;
        // For 125.25 s: 12525 % 100 = 25, so zz1 is 2 and zz2 is 5, giving "02:05.25".
        int zz = (int)(timeInSeconds * 100) % 100;
        // Keeps zz a valid index into numbers.
        if(zz < 0)
        {
            zz = 0;
        }
        int zz1 = zz/10;
        int zz2 = zz%10;

        if (previousSeconds != seconds)
        {
            previousSeconds = seconds;
            cachedSecondsString = previousSeconds.ToString(D2);
        }
        if (previousMinutes != minutes)
        {
            previousMinutes = minutes;
            cachedMinutesString = previousMinutes.ToString(D2);
        }

        timeStringBuilderMMSSZZ[0] = cachedMinutesString[0];
        timeStringBuilderMMSSZZ[1] = cachedMinutesString[1];

        timeStringBuilderMMSSZZ[3] = cachedSecondsString[0];
        timeStringBuilderMMSSZZ[4] = cachedSecondsString[1];

        timeStringBuilderMMSSZZ[6] = numbers[zz1];
        timeStringBuilderMMSSZZ[7] = numbers[zz2];

        return timeStringBuilderMMSSZZ.ToString();
    }

    public static string SecondsToStringHHMMSS(float timeInSeconds)
    {
        if (timeInSeconds < 0)
        {
            timeInSeconds = 0;
        }
        // For 3725 s: seconds 5, total minutes 62, hours 1, wrapped minutes 2, giving "01:02:05".
        int seconds = (int)(timeInSeconds) % 60;
        int minutes = (int)(timeInSeconds / 60);
        int hours = minutes / 60;
        minutes = minutes % 60;

        if (previousSeconds != seconds)
        {
            previousSeconds = seconds;
            cachedSecondsString = previousSeconds.ToString(D2);
        }
        if (previousMinutes != minutes)
        {
            previousMinutes = minutes;
            cachedMinutesString = previousMinutes.ToString(D2);
        }
        if (previousHours != hours)
        {
            previousHours = hours;
            cachedHoursString = previousHours.ToString(D2);
        }

        timeStringBuilderHHMMSS[0] = cachedHoursString[0];
        timeStringBuilderHHMMSS[1] = cachedHoursString[1];

        timeStringBuilderHHMMSS[3] = cachedMinutesString[0];
        timeStringBuilderHHMMSS[4] = cachedMinutesString[1];

        timeStringBuilderHHMMSS[6] = cachedSecondsString[0];
        timeStringBuilderHHMMSS[7] = cachedSecondsString[1];

        return timeStringBuilderHHMMSS.ToString();
    }
}
