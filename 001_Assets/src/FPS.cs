/*
 * Declares fields only and no methods: a static EnableFPS flag, a 0.5-second updateInterval, and
 * private counters and UI references.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPS : MonoBehaviour
{

    public static bool EnableFPS = false;
    public float updateInterval = 0.5f;

    private Image backgroundImage;
    private Text label;
    private float accum;
    private int frames;
    private float timeleft;
    private int clickNumber = 0;
    private bool isFPSEnabled = false;
}
