using UnityEngine;

/// <summary>
/// Plays the effects of a ride: dive bubbles under water, ripples, wakes and splashes on water
/// tracks, and the super turbo trail.
/// </summary>
public class RideEffectsManager : MonoBehaviour {
    [SerializeField] private ParticleSystem DiveBubbles;
    [SerializeField] private ParticleSystem Ripple;
    [SerializeField] private ParticleSystem Wake;
    [SerializeField] private ParticleSystem Splash;
    [SerializeField] private GameObject Trail;

    private ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();

    /// <summary>
    /// Starts the bubbles of a fully submersed ride.
    /// </summary>
    public void EmitDiveBubbles () {
        if (DiveBubbles)
            DiveBubbles.Play();
    }

    /// <summary>
    /// Stops the dive bubbles.
    /// </summary>
    public void StopDiveBubbles () {
        if (DiveBubbles)
            DiveBubbles.Stop();
    }

    /// <summary>
    /// Emits one ripple of the given size at a water contact.
    /// </summary>
    public void EmitRipple (Vector3 position, Quaternion rotation, float size) {
        if (!Ripple)
            return;
        Ripple.transform.rotation = rotation;
        emitParams = new ParticleSystem.EmitParams();
        emitParams.position = position;
        emitParams.startSize = size;
        Ripple.Emit(emitParams, 1);
    }

    /// <summary>
    /// Emits one wake particle at a water contact, moving along the normal with the given speed.
    /// </summary>
    public void EmitWake (Vector3 position, Vector3 normal, float speed, float offset) {
        if (!Wake)
            return;
        emitParams = new ParticleSystem.EmitParams();
        emitParams.position = position + normal * offset;
        emitParams.velocity = normal * speed;
        Wake.Emit(emitParams, 1);
    }

    /// <summary>
    /// Emits a splash at a water impact; the harder the impact, the bigger the splash.
    /// </summary>
    public void EmitSplash (Vector3 position, Quaternion rotation, float magnitude) {
        if (!Splash)
            return;
        emitParams = new ParticleSystem.EmitParams();
        emitParams.position = position;
        emitParams.velocity = rotation * Vector3.forward * magnitude;
        Splash.Emit(emitParams, 1);
    }

    /// <summary>
    /// Shows or hides the super turbo trail.
    /// </summary>
    public void SetTrail (bool enabled) {
        if (Trail)
            Trail.SetActive(enabled);
    }
}
