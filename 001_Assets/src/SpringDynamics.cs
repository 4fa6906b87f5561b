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
		if (Time.deltaTime == 0.0)
		{
		    return;
		}
		UpdateLPosition();
		UpdateAPosition();
	}

	public void UpdateLPosition()
	{
		Vector3 vector = base.transform.position - target.position;
		Vector3 vector2 = vector + Time.deltaTime * lVelocity;
		float num = Mathf.Exp(-Time.deltaTime * linearSpring);
		vector2 *= num;
		float num2 = vector2.magnitude;
		if (num2 > linearLimit)
		{
			vector2 *= linearLimit / num2;
			num2 = linearLimit;
		}
		base.transform.position = target.position + vector2;
		float num3 = Mathf.Exp(-Time.deltaTime * linearDamping);
		lVelocity = (vector2 - vector) * num3 / Time.deltaTime;
	    LocalPosition = target.transform.worldToLocalMatrix.MultiplyPoint3x4(transform.position);
	}

	public void UpdateAPosition()
	{
		Vector3 vector = (Quaternion.Inverse(target.rotation) * base.transform.rotation).AngularMomentum();
		Vector3 vector2 = vector + Time.deltaTime * aVelocity;
		float num = Mathf.Exp(-Time.deltaTime * angularSpring);
		vector2 *= num;
		float num2 = vector2.magnitude;
		if (num2 > angularLimit)
		{
			vector2 *= angularLimit / num2;
			num2 = angularLimit;
		}
		base.transform.rotation = target.rotation * vector2.Quaternion();
		float num3 = Mathf.Exp(-Time.deltaTime * angularDamping);
		aVelocity = (vector2 - vector) * num3 / Time.deltaTime;
	    LocalRotation = Quaternion.Inverse(this.target.rotation) * this.transform.rotation;
	}
}
