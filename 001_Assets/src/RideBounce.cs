/*
 * Tilts the object about its local z axis with a noisy bob whose strength rises with speed. Above
 * the noise target a constant downForce pulls the angle down undamped, and below it a spring
 * pushes it back up and is damped. At zero speed the angle decays back to zero.
 */
using UnityEngine;

public class RideBounce : MonoBehaviour
{
    public float speed;
	private float angle;
	private float velocity;

	[SerializeField]
	private float powerCurve = 0.9f;
	[SerializeField]
	private float amplitude = 1f;
	[SerializeField]
	private float frequency = 1f;
	[SerializeField]
	private float upForce = 1f;
	[SerializeField]
	private float downForce = -1f;
	[SerializeField]
	private float damping = 0.5f;

	private void FixedUpdate()
	{
        if (speed > 0)
        {
            // Power rises from 0 toward 1 as speed grows, for example powerCurve 0.9 and speed 10
            // give 1 - 0.349 = 0.651.
            float power = Mathf.Max(1f - Mathf.Pow(powerCurve, speed), 0.0f);
		    float time = Time.time * frequency;
            float x = Mathf.PerlinNoise(time * (Mathf.Sqrt(3f) / 2f), time * .5f);
            float y = x * amplitude * power;

		    if (angle > y)
		    {
			    velocity += downForce * Time.deltaTime;
		    }
		    else
		    {
			    // The upward push scales with the gap to the target, so a larger gap gives a
			    // stronger pull.
			    velocity += upForce * (y - angle) * Time.deltaTime;
			    float t = Mathf.Exp(-Time.deltaTime / damping);
			    velocity *= t;
		    }
		    angle += velocity * Time.deltaTime;
        } else
        {
            // Velocity is left as it is here, so it carries over when speed becomes positive
            // again.
            float t = Mathf.Exp(-Time.deltaTime / damping);
            angle *= t;
        }

        // Roll
        transform.localRotation = Quaternion.Euler(0.0f, 0.0f, angle);
    }
}
