/*
 * Moves and re-aims the main camera toward queued target cameras over a fade, shakes it by queued
 * shake requests, and scales game time by the product of active warp curves. Callers add work through
 * SetCamera, Shake and WarpTime, and LateUpdate then works through the blend, shake and warp lists
 * each frame. Blends write blendTransform and the cached Camera's field of view, shakes write
 * shakeTransform's rotation, while warps write Time.timeScale and Time.fixedDeltaTime. Reset empties
 * all three lists.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class MainCamera : MonoBehaviour
{
    public class Blender
    {
        public enum FadeCurve
        {
            Linear,
            EaseIn,
            EaseOut,
            Smooth
        }

        public Camera Camera;
        public float FadeDuration;
        public float FadeStartTime;
        public FadeCurve Curve;

        public Blender(Camera camera, float fadeDuration, FadeCurve curve)
        {
            this.Camera = camera;
            this.FadeDuration = fadeDuration;
            this.Curve = curve;
            this.FadeStartTime = Time.time;
        }

        /// <summary>
        /// Each call moves a fraction blend of the remaining gap, so progress compounds. With
        /// Linear at 0.5 s into a 1 s fade, the view covers half of what is left that frame.
        /// Returns true only once the clamped curve reaches 1, which lands exactly on the source
        /// camera. A zero or negative duration gets there at once.
        /// </summary>
        public bool Blend(ref Camera target, Transform blendTransform)
        {
            if (Camera == null || target == null)
                return false;

            float blend = 0;
            if (FadeDuration > 0)
                blend = ApplyCurve(Mathf.Clamp01((Time.time - FadeStartTime) / FadeDuration), Curve);
            else
                blend = 1;
            
            blendTransform.position = Vector3.Lerp(blendTransform.position, Camera.transform.position, blend);
            blendTransform.rotation = Quaternion.Slerp(blendTransform.rotation, Camera.transform.rotation, blend);
            target.fieldOfView = Mathf.Lerp(target.fieldOfView, Camera.fieldOfView, blend);
            
            return blend == 1;
        }

        /// <summary>
        /// Maps 0..1 onto 0..1. Smooth gives 0.1 at 0.25 and 0.5 at 0.5, and its denominator stays
        /// above zero over that range.
        /// </summary>
        private float ApplyCurve(float x, FadeCurve curve)
        {
            switch (curve)
            {
                case FadeCurve.Linear:
                    return x;
                case FadeCurve.EaseIn:
                    return x * x;
                case FadeCurve.EaseOut:
                    return 1 - (1 - x) * (1 - x);
                case FadeCurve.Smooth:
                    return (x * x) / (x * x + (1 - x) * (1 - x));
                default:
                    return x;
            }
        }
    }

    [SerializeField]
    Transform blendTransform, shakeTransform;
    public AnimationCurve deathTimeWarp, failTimeWarp;

    Camera camera;
    List<Blender> blenders = new List<Blender>();
    List<Shaker> shakers = new List<Shaker>();
    List<TimeWarp> timeWarps = new List<TimeWarp>();

    public class Shaker
    {
        const float threshold = 0.5f;
        public Vector3 Amplitude, Frequency;
        public float Attack, Falloff, StartTime, Offset;
        public bool IsDone;

        public Shaker(float amplitude = 50f, float frequency = 15f, float attack = 50f, float falloff = 10f)
            : this(new Vector3(amplitude, amplitude, amplitude), new Vector3(frequency, frequency, frequency), attack, falloff) { }
        public Shaker(Vector3 amplitude, Vector3 frequency, float attack, float falloff)
        {
            Amplitude = amplitude;
            Frequency = frequency;
            Attack = attack;
            Falloff = falloff;
            StartTime = Time.time;
            Offset = Random.value * 100;
            IsDone = false;
        }

        public Quaternion Evaluate()
        {
            float dt = Time.time - StartTime;

            // Decay halves every 1/Falloff seconds. With the defaults, a magnitude of about 86.6
            // drops under threshold after roughly 0.74 s. The check runs before the attack ramp
            // scales the value.
            Vector3 amplitude = Mathf.Pow(2, -dt * Falloff) * Amplitude;
            if (amplitude.magnitude < threshold)
            {
                IsDone = true;
            }
            // Ramps from 0 toward 1. With Attack 50 it reaches 0.5 at 0.02 s.
            amplitude *= 1f - Mathf.Pow(2, -dt * Attack);

            // Noise is recentred around zero and scaled into Euler degrees per axis. Separate
            // noise rows and the random Offset keep the axes and the shakers apart.
            return Quaternion.Euler((Mathf.PerlinNoise(Offset + Time.time * Frequency.x, 0) - 0.5f) * amplitude.x,
                                    (Mathf.PerlinNoise(Offset + Time.time * Frequency.y, 1) - 0.5f) * amplitude.y,
                                    (Mathf.PerlinNoise(Offset + Time.time * Frequency.z, 2) - 0.5f) * amplitude.z);
        }
    }

    public class TimeWarp
    {
        public AnimationCurve Curve;
        public float StartTime;
        public bool IsDone;

        public TimeWarp(AnimationCurve curve)
        {
            Curve = curve;
            // Changes the wrap modes of the curve instance passed in.
            Curve.preWrapMode = Curve.postWrapMode = WrapMode.Once;
            // Unscaled time keeps the warp's own clock steady while it changes Time.timeScale.
            StartTime = Time.unscaledTime;
        }

        public float Evaluate()
        {
            float t = Time.unscaledTime - StartTime;
            // Reads the final key, so the curve needs keys. WarpTime admits only curves with at
            // least two.
            if (t > Curve.keys[Curve.keys.Length - 1].time)
            {
                IsDone = true;
            }
            return Curve.Evaluate(t);
        }
    }

    public void SetCamera(Camera target, float fade = 0, Blender.FadeCurve curve = Blender.FadeCurve.Smooth)
    {
        blenders.Add(new Blender(target, fade, curve));
    }

    public void Shake(Shaker shaker)
    {
        shakers.Add(shaker);
    }

    public void WarpTime(AnimationCurve timeCurve)
    {
        if (timeCurve == null)
        {
            Debug.LogWarning("timeCurve == null");
            return;
        }
        // Curves with fewer than two keys are dropped without a warning.
        if (timeCurve.length >= 2)
        {
            timeWarps.Add(new TimeWarp(timeCurve));
        }
    }

    public void Reset()
    {
        Singleton<GameController>.Instance.ResetTimeScale();
        blenders.Clear();
        shakers.Clear();
        timeWarps.Clear();
    }

    void Awake()
    {
        camera = GetComponent<Camera>();
    }

    void Start()
    {
        SingleSceneSingleton<LevelManager>.Instance.MainCamera = this;
    }

    void LateUpdate()
    {
        int j = 0;
        // j ends as the index of the last blender that finished this frame.
        for (int i = 0; i < blenders.Count; i++)
        {
            if (blenders[i].Blend(ref camera, blendTransform))
                j = i;
        }

        // Drops the blenders queued before that one and keeps it, so the finished target keeps
        // holding the view.
        if (j > 0)
            blenders.RemoveRange(0, j);

        shakeTransform.localRotation = Quaternion.identity;
        for (int i = shakers.Count - 1; i >= 0; i--)
        {
            shakeTransform.localRotation *= shakers[i].Evaluate();
            if (shakers[i].IsDone)
            {
                shakers.RemoveAt(i);
            }
        }
        if (timeWarps.Count > 0)
        {
            float k = 1;
            // Looping backward lets RemoveAt run without skipping entries. Warps multiply, so 0.5
            // and 0.4 give 0.2.
            for (int i = timeWarps.Count - 1; i >= 0; i--)
            {
                k *= timeWarps[i].Evaluate();
                if (timeWarps[i].IsDone)
                {
                    timeWarps.RemoveAt(i);
                }
            }
            // While paused, warps keep advancing on unscaled time but nothing is written. Once the
            // list empties, the time scale stays at its last value.
            if (SingleSceneSingleton<LevelManager>.Instance == null ||
                SingleSceneSingleton<LevelManager>.Instance.GameState != GameState.Paused)
            {
                Time.timeScale = k;
                // k 0.5 gives 0.005, and k 0.05 is floored to 0.001.
                Time.fixedDeltaTime = Mathf.Max(k * 0.01f, 0.001f);
            }
        }
    }
}
