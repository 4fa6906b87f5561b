// Stand-in for the Unity engine API (UnityEngine.Animation), headless; see README.
using System.Collections.Generic;

namespace UnityEngine
{
    // Plain: Play finishes at once (the state ends at its clip's end and isPlaying is false).
    public class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationClip clip { get; set; }

        public bool isPlaying
        {
            get { return false; }
        }

        public AnimationState this[string name]
        {
            get { return State(name); }
        }

        public bool IsPlaying(string name)
        {
            return false;
        }

        public bool Play()
        {
            if (clip == null)
            {
                return false;
            }
            return Play(clip.name);
        }

        public bool Play(string animation)
        {
            AnimationState state = State(animation);
            if (state == null)
            {
                return false;
            }
            state.time = state.length;
            return true;
        }

        public AnimationState PlayQueued(string animation, QueueMode queue)
        {
            AnimationState state = State(animation);
            if (state != null)
            {
                state.time = state.length;
            }
            return state;
        }

        public void Stop()
        {
        }

        public void Stop(string name)
        {
        }

        // A state is known by name; a clip of that name (the default clip, or a blank one, as the
        // clips themselves are not shipped) stands behind it.
        private AnimationState State(string name)
        {
            if (name == null)
            {
                return null;
            }
            AnimationState state;
            if (!states.TryGetValue(name, out state))
            {
                AnimationClip c = clip != null && clip.name == name ? clip : new AnimationClip();
                if (c.name != name)
                {
                    c.name = name;
                }
                state = new AnimationState(name, c);
                states[name] = state;
            }
            return state;
        }
    }
}
