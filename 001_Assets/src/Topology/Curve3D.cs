using UnityEngine;
using ExtensionMethods;
using System;

namespace Topology {
    public abstract class Curve3D : ScriptableObject {
		public abstract Vector3 Evaluate(double x);
        const int resolutionED = 256;
        Matrix4x4[] samplesED = new Matrix4x4[resolutionED];
        const float frameDelta = 0.001f;
        const int lengthSamples = 256;

        protected Curve3D() {}

        /// <summary>
        /// Curve's length.
        /// This isn't initialized until PrepareED is called, but cached after that.
        /// </summary>
        public double Length {
            get;
            private set;
        }

        /// <summary>
        /// Is this curve closed or open ?
        /// </summary>
        public bool Closed {
            get;
            protected set;
        }

		public virtual Vector3 EvaluateUp(double x) {
			// Default is always up
			return Vector3.up;
		}


        /// <summary>
        /// Evaluates the Frame at time x.
        /// </summary>
        /// <returns>The frame.</returns>
        /// <param name="x">The time parameter.</param>
        public Matrix4x4 EvaluateUpFrame(double x) {
            Vector3[] first = Derivative1(x); // first[0]: point, first[1]: first derivative
            Matrix4x4 result = new Matrix4x4();

            Vector3 point = first[0];
            Vector3 tangent = first[1].normalized; // tangent = Forward
            Vector3 up = EvaluateUp(x); // up = Up direction at time x
			Vector3 normal = Vector3.Cross(tangent, up).normalized;
            up = Vector3.Cross(normal, tangent);

            result.SetColumn(0, tangent);
            result.SetColumn(1, up);
            result.SetColumn(2, normal);
            result.SetColumn(3, point);
            result.m33 = 1.0f;

            return result;
        }

        public virtual double EvaluateLength() {
            double result = 0;
            Vector3 previous = Evaluate(0);
            for (int i = 1; i <= lengthSamples ; i++) {
                var v = Evaluate(i / (double) lengthSamples);
                result += Vector3.Distance(previous, v);
                previous = v;
            }
            return result;
        }
        
        /// <summary>
        /// Evaluates the Equally-Distant curve at the given time.
        /// </summary>
        /// <returns>The Vector3 at x. This vector is expressed in world space.</returns>
        /// <param name="x">Parameter. This is expected to be normalized between 0 and 1.</param>
        public Vector3 EvaluateED(double x) {

            double t = x * resolutionED;
            int index = (int)t;
            if (index < 0) index = 0;
            if (index >= resolutionED) index = resolutionED - 1;

            return Vector3.LerpUnclamped(samplesED[index].Point(), samplesED[index + 1].Point(), (float)(t - index));
        }

        /// <summary>
        /// This function evaluates the UP direction at the given t 
        /// and interpolates it in percentage with the next sample
        /// </summary>
        /// <returns>The normalized up direction with respect to the progress interval.</returns>
        /// <param name="x">percentage (0-1) inside the interval (index, index + 1)</param>
        public Vector3 EvaluateUpED(double x) {
            double t = x * resolutionED;
            int index = (int)t;
            if (index < 0) index = 0;
            if (index >= resolutionED) index = resolutionED - 1;
            return Vector3.LerpUnclamped(samplesED[index].Normal(), samplesED[index + 1].Normal(), (float)(t - index)).normalized;
        }
        
        /// <summary>
        /// Evaluates the Frame at time x.
        /// </summary>
        /// <returns>The frame.</returns>
        /// <param name="x">The time parameter.</param>
        public Matrix4x4 EvaluateUpFrameED(double x) {
            double t = x * resolutionED;
            int index = (int)t;
            if (index < 0) index = 0;
            if (index >= resolutionED) index = resolutionED - 1;
            return samplesED[index].Lerp(samplesED[index+1], (float) (t - index));
        }
        
        /// <summary>
        /// Draw the specified matrix curveRes frameRes and frenetSize.
        /// </summary>
        /// <param name="matrix">Matrix.</param>
        /// <param name="curveRes">Curve res.</param>
        /// <param name="frameRes">Frame res.</param>
        /// <param name="frenetSize">Frenet size.</param>
        public void Draw(Matrix4x4 matrix, int curveRes, int frameRes, float frenetSize) {
            Gizmos.matrix = matrix;

            Gizmos.color = Palette.Curve;
            for (int i = 0; i < resolutionED; ++i) {
                Gizmos.DrawLine(samplesED[i].Point(), samplesED[i + 1].Point());
            }

            // Drawing Frenet Frame every 16 points
            for (int i = 0; i <= resolutionED; i += 16) {
                Matrix4x4 M = samplesED[i];
                
                Gizmos.color = Palette.Tangent;
                Gizmos.DrawLine(M.Point(), M.Point() + M.Tangent()*frenetSize);

                Gizmos.color = Palette.Normal;
                Gizmos.DrawLine(M.Point(), M.Point() + M.Normal() * frenetSize);

                Gizmos.color = Palette.Binormal;
                Gizmos.DrawLine(M.Point(), M.Point() + M.Binormal() * frenetSize);


            }
        }

        /// <summary>
        /// Computes the length of the curve and caches the result.
        /// It will also compute and populate the ED (Equal Distance) data
        /// points in the track.
        /// </summary>
        public void PrepareED() {

            float[] arcLengths = new float[resolutionED + 1];
            Vector3 point, lastPoint;

            // Measure arch lengths
            lastPoint = Evaluate(0);
            arcLengths[0] = 0.0f;
            for (int i = 1; i <= resolutionED ; ++i) {
                point = lastPoint;
                lastPoint = Evaluate(i/(double)resolutionED);
                arcLengths[i] = arcLengths[i-1] + Vector3.Distance(point,lastPoint);
            }

            Length = arcLengths[resolutionED];
            
            // Given this measure, rebuild the samples for ED curve

            samplesED = new Matrix4x4[resolutionED + 1];
            int indexED = 0; // Index within ED samples array
            for (int index = 0; index < resolutionED; ++index) {
                // if ammount of curve up-to current node is less or equal to current progress,
                // increase indexED.
                float fromLength = arcLengths[index];
                float toLength = arcLengths[index+1];
                for(double progress = (indexED / (double) resolutionED) * Length; progress <= toLength;){

                    // portion is basically a read-only percentage
                    double portion = (progress - fromLength) / (toLength - fromLength);
                    double newX = (index * (1 - portion) + (index + 1) * portion) / resolutionED;
                    samplesED[indexED] = EvaluateUpFrame(newX);

                    indexED++;
                    progress = (indexED / (double) resolutionED) * Length;
                }
            }
        }

        protected virtual Vector3[] Derivative1(double x) {
            Vector3[] samples = new Vector3[] {
                Evaluate(x-frameDelta),
                Evaluate(x),
                Evaluate(x+frameDelta)
            };
            Vector3[] frd = new Vector3[] {
                (samples[1] - samples[0])/frameDelta, // first derivative
                (samples[2] - samples[1])/frameDelta
            };
            return new Vector3[] {
                samples[1],
                (frd[1]+frd[0])*0.5f
            };
            
        }

        protected virtual Vector3[] Derivative2(double x) {
            Vector3[] samples = new Vector3[] {
                Evaluate(x-frameDelta),
                Evaluate(x),
                Evaluate(x+frameDelta)
            };
            Vector3[] frd = new Vector3[] {
                (samples[1] - samples[0])/frameDelta, // first derivative
                (samples[2] - samples[1])/frameDelta
            };
            return new Vector3[] {
                samples[1],
                (frd[1]+frd[0])*0.5f,
                (frd[1]-frd[0])/frameDelta
            };
            
        }

        protected Matrix4x4 EvaluateFrenetFrame(double x) {
            Vector3[] first = Derivative2(x);
            Vector3 cross = Vector3.Cross(first[1], first[2]);
            float crossMagnitude = cross.magnitude;

            Matrix4x4 result = new Matrix4x4();

            Vector3 point = first[0];
            Vector3 tangent = first[1].normalized;
            Vector3 normal = cross/crossMagnitude;
            Vector3 binormal = Vector3.Cross(normal, tangent);

            result.SetColumn(0, tangent);
            result.SetColumn(1, binormal);
            result.SetColumn(2, normal);
            result.SetColumn(3, point);

            result.m33 = 1f;

            return result;
        }

        public virtual void OnEnable() {
            PrepareED();
        }

        static class Palette {
            public static Color Curve = new Color(.5f, .5f, .5f, 0.8f);
            public static Color Tangent = new Color(1.0f, 0f, 0f, 0.8f);
            public static Color Normal = new Color(0f, 0.6f, 0f, 0.8f);
            public static Color Binormal = new Color(0f, 0.4f, 1f, 1.0f);
        }
	}
}
