/*
 * Defines an arc asset in the XY plane that starts at the origin heading along +x. The parameter x
 * sweeps from 0 to Arc degrees as it goes from 0 to 1, and a negative Radius bends the arc
 * downward.
 */
using System;
using UnityEngine;

namespace Topology
{
	[CreateAssetMenu(menuName = "Uphill Rush/3D Curves/Arc", fileName = "Arc3D")]
	public class Arc3D : Curve3D
	{
		public float Radius;
		public float Arc;

		public Arc3D ()
		{
			Radius = 1;
			Arc = 90;
			Closed = false;
		}

		public override double EvaluateLength ()
		{
			// Length is |Radius| times Arc in radians, e.g. radius 1 and 90 degrees gives pi/2.
			return Math.Abs (Radius) * Arc / 180d * Math.PI;
		}	
		public override Vector3 Evaluate (double x)
		{
			var angle = ((float)x) * Arc / 180 * Mathf.PI;
			if (Radius > 0) {
				return new Vector3 (Mathf.Sin (angle) * Radius, (1 - Mathf.Cos (angle)) * Radius, 0);	
			} else {
				return new Vector3 (-Mathf.Sin (angle) * Radius, (1 - Mathf.Cos (angle)) * Radius, 0);	
			}
		}
		public override Vector3 EvaluateUp (double x)
		{
			var angle = ((float)x) * Arc / 180 * Mathf.PI;
			if (Radius > 0) {
				// Points toward the centre at (0, Radius).
				return new Vector3 (-Mathf.Sin (angle), Mathf.Cos (angle), 0);	
			} else {
				return new Vector3 (Mathf.Sin (angle), Mathf.Cos (angle), 0);	
			}
		}
	}
}
