// Stand-in for the Unity engine API (UnityEngine.AnimationCurve), headless; see README.
using System;

namespace UnityEngine
{
    // Serialized as { "m_Curve": [ { "m_Time", "m_Value", "m_InTangent", "m_OutTangent" } ],
    // "m_PreInfinity", "m_PostInfinity" } (WrapMode values).
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField]
        private Keyframe[] m_Curve = new Keyframe[0];
        [SerializeField]
        private WrapMode m_PreInfinity = WrapMode.ClampForever;
        [SerializeField]
        private WrapMode m_PostInfinity = WrapMode.ClampForever;

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get { return (Keyframe[])Curve.Clone(); }
            // Unlike Unity's AnimationCurve, this stub has no AddKey, MoveKey, RemoveKey or
            // SmoothTangents. Keys can only be replaced as a whole through this setter, which
            // copies the array and sorts it by time.
            set
            {
                Keyframe[] copy = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(copy, (a, b) => a.time.CompareTo(b.time));
                m_Curve = copy;
            }
        }

        public int length { get { return Curve.Length; } }

        public Keyframe this[int index] { get { return Curve[index]; } }

        public WrapMode preWrapMode
        {
            get { return m_PreInfinity; }
            set { m_PreInfinity = value; }
        }

        public WrapMode postWrapMode
        {
            get { return m_PostInfinity; }
            set { m_PostInfinity = value; }
        }

        private Keyframe[] Curve
        {
            get
            {
                if (m_Curve == null) m_Curve = new Keyframe[0];
                return m_Curve;
            }
        }

        // Cubic Hermite between neighbouring keys with their tangents; outside the keys the
        // wrap modes apply (clamped to the end values unless Loop or PingPong).
        public float Evaluate(float time)
        {
            Keyframe[] k = Curve;
            if (k.Length == 0) return 0f;
            if (k.Length == 1) return k[0].value;
            float start = k[0].time;
            float end = k[k.Length - 1].time;
            float span = end - start;
            if (time < start)
            {
                time = Wrap(time, start, span, m_PreInfinity);
            }
            else if (time > end)
            {
                time = Wrap(time, start, span, m_PostInfinity);
            }
            if (time <= start) return k[0].value;
            if (time >= end) return k[k.Length - 1].value;
            int i = 0;
            while (i < k.Length - 2 && time >= k[i + 1].time)
            {
                i++;
            }
            return Hermite(k[i], k[i + 1], time);
        }

        private static float Wrap(float time, float start, float span, WrapMode mode)
        {
            if (span <= 0f) return time;
            if (mode == WrapMode.Loop) return start + Mathf.Repeat(time - start, span);
            if (mode == WrapMode.PingPong) return start + Mathf.PingPong(time - start, span);
            return time;
        }

        private static float Hermite(Keyframe k0, Keyframe k1, float time)
        {
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
    }
}
