/*
 * Plays a one-shot water splash whose size grows with Magnitude, then destroys its own object.
 * Magnitude and Deep must be set before Start runs the coroutine. The static count tracks how many
 * splashes are enabled at once.
 */
using System.Collections;
using UnityEngine;

public class SplashBehaviour : MonoBehaviour
{
    public static int count = 0;

    public ParticleSystem SurfaceSplash;
    public ParticleSystem DeepSplash;
    [HideInInspector]
    public float Magnitude;
    [HideInInspector]
    public bool Deep;

    private ParticleSystem.EmitParams SurfaceSplashParams;
    private ParticleSystem.EmitParams DeepSplashParams;

    private float power;

    private void Awake()
    {
        SurfaceSplashParams = new ParticleSystem.EmitParams();
        DeepSplashParams = new ParticleSystem.EmitParams();
    }

    private void OnEnable()
    {
        count++;
    }

    private void OnDisable()
    {
        count--;
    }

    private void Start()
    {
        StartCoroutine(PerformSplash());
    }

    private IEnumerator PerformSplash()
    {
        // Power saturates between 0 and 1. For example, Magnitude 4 gives 1 - e^-1 = 0.632, which
        // means 31 particles, and Magnitude 0 emits nothing.
        power = 1f - Mathf.Exp(-Magnitude * 0.25f);
        Vector3 velocity = Vector3.up * power;

        int particleCount = (int)(50 * power);

        for (int i = 0; i < particleCount; i++)
        {
            SurfaceSplashParams.startLifetime = power * UnityEngine.Random.Range(1f, 1.5f);
            SurfaceSplashParams.startSize = power * UnityEngine.Random.Range(1f, 1.5f);
            SurfaceSplashParams.velocity = velocity * UnityEngine.Random.Range(3f, 7f);
            SurfaceSplash.Emit(SurfaceSplashParams, 1);
        }

        if (Deep)
        {
            // Deep splashes fire a second, faster burst after a delay that grows with power.
            yield return CoroutineUtil.WaitForSeconds(power * 0.5f);

            for (int j = 0; j < particleCount; j++)
            {
                DeepSplashParams.velocity = velocity * UnityEngine.Random.Range(2f, 10f);
                DeepSplash.Emit(DeepSplashParams, 1);
            }
        }

        // Destroying the object disables it, and OnDisable then lowers count.
        yield return CoroutineUtil.WaitForSeconds(3f);

        Destroy(gameObject);
    }
}
