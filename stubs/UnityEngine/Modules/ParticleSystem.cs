// Stand-in for the Unity engine API (UnityEngine.ParticleSystem), headless; see README.
namespace UnityEngine
{
    // Plain: nothing is simulated; Play finishes at once (isPlaying is false after it), and the
    // module settings are held.
    public class ParticleSystem : Component
    {
        private MainModuleData mainData = new MainModuleData();
        private bool paused;

        public bool isPlaying
        {
            get { return false; }
        }

        public bool isStopped
        {
            get { return !paused; }
        }

        public bool isPaused
        {
            get { return paused; }
        }

        public MainModule main
        {
            get { return new MainModule(mainData); }
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            // withChildren is ignored, whereas Unity would also play child systems.
            paused = false;
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            paused = false;
        }

        public void Pause()
        {
            paused = true;
        }

        public void Clear()
        {
        }

        public void Emit(int count)
        {
        }

        public void Emit(EmitParams emitParams, int count)
        {
        }

        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startLifetime { get; set; }
            public float startSize { get; set; }
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            /// <summary>
            /// Holds only a constant, whereas Unity's MinMaxCurve also carries curves and a mode.
            /// </summary>
            public float constant { get; set; }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        internal sealed class MainModuleData
        {
            internal float duration = 5f;
            internal bool loop = true;
            internal MinMaxCurve startLifetime = new MinMaxCurve(5f);
        }

        // Like Unity's module structs: a view onto its system, so a setter changes the system.
        public struct MainModule
        {
            private readonly MainModuleData data;

            internal MainModule(MainModuleData data)
            {
                this.data = data;
            }

            public float duration
            {
                get { return data.duration; }
                set { data.duration = value; }
            }

            public bool loop
            {
                get { return data.loop; }
                set { data.loop = value; }
            }

            public MinMaxCurve startLifetime
            {
                get { return data.startLifetime; }
                set { data.startLifetime = value; }
            }
        }
    }
}
