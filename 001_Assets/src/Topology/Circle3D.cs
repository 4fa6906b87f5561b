/*
 * Defines a closed circle asset of the given Radius in the XZ plane. It starts at (0, 0, Radius)
 * for x = 0 and completes one turn as x reaches 1.
 */
using System;
using UnityEngine;

namespace Topology
{
	[CreateAssetMenuAttribute(menuName = "Uphill Rush/3D Curves/Circle", fileName = "Circle3D")]
	public class Circle3D : Curve3D
	{
		public float Radius;

		public Circle3D ()
		{
			Radius = 1;
			Closed = true;
		}

		public override double EvaluateLength ()
		{
			// Circumference is 2π|Radius|, and the absolute value keeps a negative radius from
			// giving a negative length.
			return Math.Abs (Radius) * Math.PI * 2;
		}
		public override Vector3 Evaluate (double x)
		{
			var angle = ((float)x) * Mathf.PI * 2;
			return new Vector3 (Mathf.Sin (angle) * Radius, 0, Mathf.Cos (angle) * Radius);
		}
		protected override Vector3[] Derivative1 (double x)
		{
			var angle = ((float)x) * Mathf.PI * 2;
			// Returns the point, then its derivative with respect to the angle, which is
			// perpendicular to the radius.
			return new Vector3[2] { new Vector3 (Mathf.Sin (angle) * Radius, 0, Mathf.Cos (angle) * Radius),
				new Vector3 (Mathf.Cos (angle) * Radius, 0, -Mathf.Sin (angle) * Radius) };
		}
		protected override Vector3[] Derivative2 (double x)
		{
			var angle = ((float)x) * Mathf.PI * 2;
			// Adds the second derivative with respect to the angle, which is the point negated.
			return new Vector3[3] { new Vector3 (Mathf.Sin (angle) * Radius, 0, Mathf.Cos (angle) * Radius),
				new Vector3 (Mathf.Cos (angle) * Radius, 0, -Mathf.Sin (angle) * Radius),
				new Vector3 (-Mathf.Sin (angle) * Radius, 0, -Mathf.Cos (angle) * Radius) };
		}
	}
}
