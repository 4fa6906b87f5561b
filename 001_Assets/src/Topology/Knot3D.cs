/*
 * Torus knot curve: as x goes from 0 to 1 it winds p times around the y axis and q times around
 * the tube.
 */
using UnityEngine;

namespace Topology {
	[CreateAssetMenu(menuName = "Uphill Rush/3D Curves/Knot", fileName = "Knot3D")]
	public class Knot3D : Curve3D {
		public float Radius;
		public int p, q;

		public Knot3D()
         {
			Radius = 1.0f;
			p = 3;
			q = 5;
			Closed = true;
		}

		public override Vector3 Evaluate(double x) {
			float alpha = (float)x * Mathf.PI * 2f;
			// r runs from 1 to 3, so x = 0 gives (3, 0, 0) scaled by Radius.
			float r = Mathf.Cos(q*alpha) + 2;
			var v = new Vector3(
				r * Mathf.Cos(p*alpha),
				-Mathf.Sin(q*alpha),
				r * Mathf.Sin(p*alpha)
			) * Radius;
			return v;
        }
    }
}
