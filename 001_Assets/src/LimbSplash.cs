/*
 * While this body touches the track, emits single splash particles at the contact points, more
 * often the faster the body moves.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class LimbSplash : MonoBehaviour
{
    private const float LimbSplashSpawnRateModifier = 0.2f;

    private const float LimbSplashForwardForce = 2f;

    [SerializeField]
    private ParticleSystem limbSplashEffect;

    private Rigidbody hips;

    ParticleSystem.EmitParams splashParams = new ParticleSystem.EmitParams();

    private void Awake()
    {
        this.hips = GetComponent<Rigidbody>();
    }

    void OnCollisionStay(Collision collisionInfo)
    {
        for (int i = 0; i < collisionInfo.contacts.Length; ++i)
        {
            // The chance per contact is 0.2 × (1 − e^(−speed)): 0 at rest, about 0.126 at speed 1,
            // nearing 0.2 when fast. One failed roll, or any non-track collision, ends the loop
            // for every remaining contact.
            if (collisionInfo.gameObject.layer != UphillRushHash.LAYER_TRACK
                || Random.value > LimbSplashSpawnRateModifier * (1 - Mathf.Exp(-this.hips.velocity.magnitude)))
            {
                return;
            }

            this.splashParams.position = collisionInfo.contacts[i].point;
            // Each particle leaves along the contact normal at 2 units per second.
            this.splashParams.velocity = collisionInfo.contacts[i].normal * LimbSplashForwardForce;

            limbSplashEffect.Emit(splashParams, 1);
        }
    }
}
