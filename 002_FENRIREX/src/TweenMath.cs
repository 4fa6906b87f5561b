/*
 * Frame-rate-independent easing helpers that split each frame's time into whole milliseconds and
 * apply a fixed per-millisecond step, so a given strength gives the same motion at any frame rate.
 * SpringLerp moves a value toward a target, and SpringDampen decays a velocity and returns the
 * distance it covers.
 */
using UnityEngine;

public class TweenMath
{
    public static Vector3 SpringDampen(ref Vector3 velocity, float strength, float deltaTime)
    {
        // Frames longer than one second are clamped to 1 s.
        if (deltaTime > 1) deltaTime = 1f;

        float dampeningFactor = Mathf.Max(0f, 1f - strength * 0.001f);
        int ms = Mathf.RoundToInt(deltaTime * 1000f);
        // Velocity is multiplied by 1 - strength/1000 for each millisecond, done in one Pow call.
        // For example, strength 10 and deltaTime 0.1 give a factor of 0.99 over 100 ms, about
        // 0.366, so about 36.6% of the velocity remains.
        float totalDampening = Mathf.Pow(dampeningFactor, ms);
        // This is the integral of the decaying velocity over the step. In the example it is (0.366
        // - 1) / ln 0.99 ≈ 63.1, and after the 0.06 scale the movement is about 3.79 × velocity.
        Vector3 movement = velocity * (dampeningFactor == 1f ? ms : (totalDampening - 1f) / Mathf.Log(dampeningFactor));
        velocity *= totalDampening;
        return movement * 0.06f;
    }

    public static Vector2 SpringDampen(ref Vector2 velocity, float strength, float deltaTime)
    {
        if (deltaTime > 1) deltaTime = 1f;
        
        float dampeningFactor = Mathf.Max(0f, 1f - strength * 0.001f);
        int ms = Mathf.RoundToInt(deltaTime * 1000f);
        float totalDampening = Mathf.Pow(dampeningFactor, ms);
        Vector2 movement = velocity * (dampeningFactor == 1f ? ms : (totalDampening - 1f) / Mathf.Log(dampeningFactor));
        velocity *= totalDampening;
        return movement * 0.06f;
    }

    /// <summary>
    /// Returns the fraction covered after lerping from 0 toward 1 by strength/1000 once per
    /// millisecond, which is 1 - (1 - strength/1000)^ms. For example, strength 10 and deltaTime
    /// 0.05 give 50 steps and about 0.395.
    /// </summary>
    public static float SpringLerp(float strength, float deltaTime)
    {
        if (deltaTime > 1f) deltaTime = 1f;

        int ms = Mathf.RoundToInt(deltaTime * 1000f);
        deltaTime = 0.001f * strength;
        float constantFactor = 0f;
        for (int i = 0; i < ms; ++i)
            constantFactor = Mathf.Lerp(constantFactor, 1f, deltaTime);

        return constantFactor;
    }

    public static float SpringLerp(float from, float to, float strength, float deltaTime)
    {
        if (deltaTime > 1f) deltaTime = 1f;

        int ms = Mathf.RoundToInt(deltaTime * 1000f);
        deltaTime = 0.001f * strength;
        for (int i = 0; i < ms; ++i)
            from = Mathf.Lerp(from, to, deltaTime);

        return from;
    }

    /// <summary>
    /// The vector and rotation overloads compute that fraction once and apply it in a single Lerp
    /// or Slerp.
    /// </summary>
    public static Vector2 SpringLerp(Vector2 from, Vector2 to, float strength, float deltaTime)
    {
        return Vector2.Lerp(from, to, SpringLerp(strength, deltaTime));
    }

    public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
    {
        return Vector3.Lerp(from, to, SpringLerp(strength, deltaTime));
    }

    public static Quaternion SpringLerp(Quaternion from, Quaternion to, float strength, float deltaTime)
    {
        return Quaternion.Slerp(from, to, SpringLerp(strength, deltaTime));
    }
}
