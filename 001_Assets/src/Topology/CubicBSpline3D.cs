/*
 * Defines a uniform cubic B-spline asset edited as control points, each with a stored up hint.
 * OnValidate, also run on enable, pads to four nodes through AddNode, mirrors the first and last
 * points through their neighbours, then calls PrepareED. Evaluate and EvaluateUp split the
 * parameter into Positions.Count - 3 spans and blend four neighbouring nodes with Cubic6 weights.
 * Fix flattens and angle-snaps the end segments, then rebuilds the up hints through UpVector.
 */
using System;
using UnityEngine;

namespace Topology
{
    [CreateAssetMenu(menuName = "Uphill Rush/3D Curves/Cubic BSpline", fileName = "CubicBSpline3D")]
    public class CubicBSpline3D : Curve3D
    {
        /// <summary>
        /// Fix rounds end segment directions to multiples of this many degrees.
        /// </summary>
        public const float AngleSnap = 15f;
        public const float PositionSnap = 0.1f;

        public System.Collections.Generic.List<Vector3> Positions = new System.Collections.Generic.List<Vector3>();
        /// <summary>
        /// AddNode and RemoveNode change both lists together, so index i in each refers to the same
        /// node.
        /// </summary>
        public System.Collections.Generic.List<Vector3> UpVectors = new System.Collections.Generic.List<Vector3>();

        public CubicBSpline3D()
        {
        }

        public override void OnEnable()
        {
            OnValidate();
        }

        public void AddNode()
        {
            Vector3 pos = new Vector3();
            Vector3 up= new Vector3();

            // With no nodes the first goes to (-4,0,0), and the second sits 4 units right of the
            // first. Later nodes extend the last segment, e.g. (0,0,0) and (1,0,0) give (2,0,0).
            var count = Positions.Count;
            switch (count)
            {
                case 0:
                    pos = Vector3.left * 4;
                    up = Vector3.up;
                    break;
                case 1:
                    pos = Positions[0] + Vector3.right * 4;
                    up = UpVectors[0];
                    break;
                default:
                    var end = Positions.Count;
                    pos = 2 * Positions[end - 1] - Positions[end - 2];
                    up = UpVectors[end - 1];
                    break;

            }
            Positions.Add(pos);
            UpVectors.Add(up);
        }

        public void RemoveNode()
        {
            // On an empty list the index is -1 and RemoveAt throws.
            int idx = Positions.Count - 1;
            Positions.RemoveAt(idx);
            UpVectors.RemoveAt(idx);
        }

        public Vector3 Tangent(int i)
        {
            // Central difference of the neighbours, clamped to a one-sided difference at the ends,
            // e.g. i = 0 uses nodes 0 and 1.
            int p = Math.Max(0, i - 1);
            int n = Math.Min(Positions.Count - 1, i + 1);
            return (Positions[n] - Positions[p]).normalized;
        }

        public Vector3 UpVector(int i)
        {
            var t = Tangent(i);
            // Crossing the tangent with the hint, then crossing back, leaves the hint's component
            // perpendicular to the tangent.
            var b = Vector3.Cross(t, UpVectors[i]).normalized;
            var n = Vector3.Cross(b, t);
            // A zero result means the hint is parallel to the tangent, so world up is used.
            if (n == Vector3.zero)
            {
                return Vector3.up;
            }
            return n.normalized;
        }

        public override Vector3 Evaluate(double x)
        {
            if (Positions.Count < 4)
            {
                return Vector3.zero;
            }
            // For example, 6 nodes and x = 0.5 give tmp 1.5, span i = 1 and y = 0.5. The clamp
            // keeps x = 1 in the last span with y = 1 rather than reading past the list.
            int count = Positions.Count - 3;
            double tmp = x * count;
            int i = Mathf.Clamp((int)tmp, 0, count - 1);

            double y = tmp - i;

            double[] t = Cubic6(y);

            // The weights sum to 6, hence the division.
            return (Positions[i] * (float)t[0] + 
                Positions[i + 1] * (float)t[1] + 
                Positions[i + 2] * (float)t[2] + 
                Positions[i + 3] * (float)t[3]) / 6;
        }

        public override Vector3 EvaluateUp(double x)
        {
            if (Positions.Count < 4)
            {
                return Vector3.up;
            }
            int count = Positions.Count - 3;
            double tmp = x * count;
            int i = Mathf.Clamp((int)tmp, 0, count - 1);

            double y = tmp - i;

            double[] t = Cubic6(y);

            // Uses the same weights on orthogonalised node up vectors, and the result is not
            // renormalised.
            return (UpVector(i) * (float)t[0] +
                UpVector(i + 1) * (float)t[1] +
                UpVector(i + 2) * (float)t[2] +
                UpVector(i + 3) * (float)t[3]) / 6;
        }

        /// <summary>
        /// Returns the cubic B-spline weights times 6 for local y in [0,1], e.g. y = 0.5 gives
        /// 0.125, 2.875, 2.875, 0.125.
        /// </summary>
        double[] Cubic6(double x)
        {
            var x2 = x * x;
            var r = 1 - x;
            var r2 = r * r;
            double[] result = new double[] { r2 * r, (3 * x - 6) * x2 + 4, (3 * r - 6) * r2 + 4, x2 * x };
            return result;
        }

        double[,] Cubic6Diff(double x)
        {
            var x2 = x * x;
            var r = 1 - x;
            var r2 = r * r;
            double[,] result = new double[3, 4] { { r2 * r, (3 * x - 6) * x2 + 4,(3 * r - 6) * r2 + 4, x2 * x },
                        {3*r2, (9*x - 12)*x,(9*r-12)*r, 3*x2 },
                        { 6*r, 18*x - 12, 18*r- 12, 6*x } };
            return result;
        }

        public void Fix()
        {
            // Needs at least four nodes, and count is the last index. Dropping z from the two
            // inner nodes at each end puts the end segments in the XY plane.
            int count = Positions.Count - 1;
            Positions[1] = new Vector3(Positions[1].x, Positions[1].y);
            Positions[2] = new Vector3(Positions[2].x, Positions[2].y);
            Positions[count - 1] = new Vector3(Positions[count - 1].x, Positions[count - 1].y);
            Positions[count - 2] = new Vector3(Positions[count - 2].x, Positions[count - 2].y);

            Vector3 p;
            p = Positions[2] - Positions[1];
            // Snaps the first segment's direction to the nearest AngleSnap multiple, keeping its
            // length, e.g. 40 degrees becomes 45. 57.29578 converts radians to degrees.
            float a = Mathf.Atan2(p.y, p.x) * 57.29578f;
            a = Mathf.Round(a / AngleSnap) * AngleSnap * Mathf.PI / 180;
            float l = p.magnitude;
            p.x = Mathf.Cos(a) * l;
            p.y = Mathf.Sin(a) * l;
            Positions[2] = Positions[1] + p;

            // Snaps the last segment the same way, measured from node count-1 toward the interior
            // node, which is the one moved.
            p = Positions[count - 2] - Positions[count - 1];
            a = Mathf.Atan2(p.y, p.x) * 57.29578f;
            a = Mathf.Round(a / AngleSnap) * AngleSnap * Mathf.PI / 180;
            l = p.magnitude;
            p.x = Mathf.Cos(a) * l;
            p.y = Mathf.Sin(a) * l;
            Positions[count - 2] = Positions[count - 1] + p;

            UpVectors[1] = new Vector3(UpVectors[1].x, UpVectors[1].y);
            UpVectors[count - 1] = new Vector3(UpVectors[count - 1].x, UpVectors[count - 1].y);
            // The three outer hints at each end are flattened and made equal before every interior
            // hint is orthogonalised.
            UpVectors[0] = UpVectors[2] = UpVectors[1];
            UpVectors[count] = UpVectors[count - 2] = UpVectors[count - 1];
            for (int i = 1; i < Positions.Count - 1; ++i)
            {
                UpVectors[i] = UpVector(i);
            }
        }

        public void OnValidate()
        {
            while (Positions.Count < 4)
            {
                AddNode();
            }
            int count = Positions.Count - 1;
            // With node 0 at 2·P1 − P2, the first span's weights 1, 4, 1 at y = 0 give exactly P1,
            // so the curve starts at Positions[1], e.g. P1 = (0,0,0) and P2 = (1,0,0) set node 0
            // to (-1,0,0). The last node is mirrored the same way.
            Positions[0] = 2 * Positions[1] - Positions[2];
            Positions[count] = 2 * Positions[count - 1] - Positions[count - 2];
            PrepareED();
        }
    }
}
