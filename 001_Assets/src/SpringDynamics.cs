/*
 * Makes this transform trail the target like a damped spring, in both position and rotation, every
 * frame. Each step measures the current offset from the target, advances it by the stored
 * velocity, shrinks it by an exponential spring factor and clamps it to a limit. It then writes
 * the result back and derives the next velocity from this frame's change. LocalPosition and
 * LocalRotation expose the result relative to the target.
 */
using ExtensionMethods;
using UnityEngine;

public class SpringDynamics : MonoBehaviour
{
	[SerializeField]
	private Transform target;
	[SerializeField]
	private float linearLimit;
	[SerializeField]
	private float linearSpring;
	[SerializeField]
	private float linearDamping;
	[SerializeField]
	private float angularLimit;
	[SerializeField]
	private float angularSpring;
	[SerializeField]
	private float angularDamping;

	[HideInInspector]
	public Vector3 LocalPosition;
	[HideInInspector]
	public Quaternion LocalRotation;
	private Vector3 lVelocity;
	private Vector3 aVelocity;
	//origin == target
	//obj == this.transform
	
	private void Update()
	{
		// Skipped because the velocity update divides by deltaTime.
		if (Time.deltaTime == 0.0)
		{
		    return;
		}
		UpdateLPosition();
		UpdateAPosition();
	}

	public void UpdateLPosition()
	{
		Vector3 offset = base.transform.position - target.position;
		Vector3 newOffset = offset + Time.deltaTime * lVelocity;
		// For example, linearSpring 5 at dt 0.02 gives exp(-0.1) = 0.905, so the offset shrinks
		// about 9.5% per frame.
		float springDecay = Mathf.Exp(-Time.deltaTime * linearSpring);
		newOffset *= springDecay;
		float offsetLength = newOffset.magnitude;
		// For example, with a limit of 2 and a length of 4, the offset is scaled by 0.5.
		if (offsetLength > linearLimit)
		{
			newOffset *= linearLimit / offsetLength;
			offsetLength = linearLimit;
		}
		base.transform.position = target.position + newOffset;
		float dampingDecay = Mathf.Exp(-Time.deltaTime * linearDamping);
		// Velocity is the change in offset, not in world position, so the target's own motion does
		// not feed into it.
		lVelocity = (newOffset - offset) * dampingDecay / Time.deltaTime;
	    LocalPosition = target.transform.worldToLocalMatrix.MultiplyPoint3x4(transform.position);
	}

	public void UpdateAPosition()
	{
		Vector3 offset = (Quaternion.Inverse(target.rotation) * base.transform.rotation).AngularMomentum();
		Vector3 newOffset = offset + Time.deltaTime * aVelocity;
		float springDecay = Mathf.Exp(-Time.deltaTime * angularSpring);
		newOffset *= springDecay;
		float offsetLength = newOffset.magnitude;
		if (offsetLength > angularLimit)
		{
			newOffset *= angularLimit / offsetLength;
			offsetLength = angularLimit;
		}
		base.transform.rotation = target.rotation * newOffset.Quaternion();
		float dampingDecay = Mathf.Exp(-Time.deltaTime * angularDamping);
		aVelocity = (newOffset - offset) * dampingDecay / Time.deltaTime;
	    LocalRotation = Quaternion.Inverse(this.target.rotation) * this.transform.rotation;
	}
}
