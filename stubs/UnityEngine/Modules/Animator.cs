// Stand-in for the Unity engine API (UnityEngine.Animator), headless; see README.
using System.Collections.Generic;

namespace UnityEngine
{
    // Plain: holds its parameters, the state last played and the IK values it is given; no solving.
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        private readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        private readonly Dictionary<AvatarIKGoal, Vector3> ikPositions = new Dictionary<AvatarIKGoal, Vector3>();
        private readonly Dictionary<AvatarIKGoal, Quaternion> ikRotations = new Dictionary<AvatarIKGoal, Quaternion>();
        private readonly Dictionary<AvatarIKGoal, float> ikPositionWeights = new Dictionary<AvatarIKGoal, float>();
        private readonly Dictionary<AvatarIKGoal, float> ikRotationWeights = new Dictionary<AvatarIKGoal, float>();
        private AnimatorStateInfo currentState;
        private Vector3 bodyPositionValue;
        private Quaternion bodyRotationValue = Quaternion.identity;
        private bool bodySet;

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public Vector3 lookAtPosition { get; private set; }
        public float lookAtWeight { get; private set; }

        /// <summary>
        /// Until bodyPosition or bodyRotation is set, this stub answers the transform's pose,
        /// unlike Unity, which gives the avatar's body centre of mass.
        /// </summary>
        public Vector3 bodyPosition
        {
            get { return bodySet ? bodyPositionValue : transform.position; }
            set
            {
                bodyPositionValue = value;
                if (!bodySet)
                {
                    bodyRotationValue = transform.rotation;
                }
                bodySet = true;
            }
        }

        public Quaternion bodyRotation
        {
            get { return bodySet ? bodyRotationValue : transform.rotation; }
            set
            {
                bodyRotationValue = value;
                if (!bodySet)
                {
                    bodyPositionValue = transform.position;
                }
                bodySet = true;
            }
        }

        /// <summary>
        /// The hashes this gives differ from Unity's own, so a hash taken from Unity will not match
        /// a name hashed here.
        /// </summary>
        public static int StringToHash(string name)
        {
            // A stable hash of the name (FNV-1a), the same in every run.
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name ?? "")
                {
                    hash = (hash ^ c) * 16777619;
                }
                return (int)hash;
            }
        }

        public void Play(string stateName)
        {
            Play(StringToHash(stateName), -1, 0f);
        }

        public void Play(string stateName, int layer)
        {
            Play(StringToHash(stateName), layer, 0f);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        public void Play(int stateNameHash)
        {
            Play(stateNameHash, -1, 0f);
        }

        /// <summary>
        /// The layer is ignored and the new state shows at once in GetCurrentAnimatorStateInfo,
        /// unlike Unity, which applies Play on the next animator update.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            currentState.stateHash = stateNameHash;
            currentState.stateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        /// <summary>
        /// One state answers for every layer index here, unlike Unity, which keeps a state per
        /// layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return currentState;
        }

        /// <summary>
        /// The trigger stays true until overwritten, unlike Unity, where a transition that uses it
        /// resets it.
        /// </summary>
        public void SetTrigger(string name)
        {
            parameters[StringToHash(name)] = true;
        }

        public void SetTrigger(int id)
        {
            parameters[id] = true;
        }

        /// <summary>
        /// Any id is stored whatever its type, unlike Unity, which warns and ignores a parameter
        /// its controller lacks.
        /// </summary>
        public void SetBool(string name, bool value)
        {
            parameters[StringToHash(name)] = value;
        }

        public void SetBool(int id, bool value)
        {
            parameters[id] = value;
        }

        public bool GetBool(string name)
        {
            return GetBool(StringToHash(name));
        }

        public bool GetBool(int id)
        {
            object value;
            return parameters.TryGetValue(id, out value) && value is bool && (bool)value;
        }

        public void SetFloat(string name, float value)
        {
            parameters[StringToHash(name)] = value;
        }

        public void SetFloat(int id, float value)
        {
            parameters[id] = value;
        }

        public float GetFloat(string name)
        {
            return GetFloat(StringToHash(name));
        }

        public float GetFloat(int id)
        {
            object value;
            return parameters.TryGetValue(id, out value) && value is float ? (float)value : 0f;
        }

        public void SetInteger(string name, int value)
        {
            parameters[StringToHash(name)] = value;
        }

        public void SetInteger(int id, int value)
        {
            parameters[id] = value;
        }

        public int GetInteger(string name)
        {
            return GetInteger(StringToHash(name));
        }

        public int GetInteger(int id)
        {
            object value;
            return parameters.TryGetValue(id, out value) && value is int ? (int)value : 0;
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            layerWeights[layerIndex] = weight;
        }

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition)
        {
            ikPositions[goal] = goalPosition;
        }

        public Vector3 GetIKPosition(AvatarIKGoal goal)
        {
            Vector3 value;
            return ikPositions.TryGetValue(goal, out value) ? value : transform.position;
        }

        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation)
        {
            ikRotations[goal] = goalRotation;
        }

        public Quaternion GetIKRotation(AvatarIKGoal goal)
        {
            Quaternion value;
            return ikRotations.TryGetValue(goal, out value) ? value : transform.rotation;
        }

        public void SetIKPositionWeight(AvatarIKGoal goal, float value)
        {
            ikPositionWeights[goal] = value;
        }

        public float GetIKPositionWeight(AvatarIKGoal goal)
        {
            float value;
            return ikPositionWeights.TryGetValue(goal, out value) ? value : 0f;
        }

        public void SetIKRotationWeight(AvatarIKGoal goal, float value)
        {
            ikRotationWeights[goal] = value;
        }

        public float GetIKRotationWeight(AvatarIKGoal goal)
        {
            float value;
            return ikRotationWeights.TryGetValue(goal, out value) ? value : 0f;
        }

        public void SetLookAtWeight(float weight)
        {
            lookAtWeight = weight;
        }

        /// <summary>
        /// The body, head and eyes weights are ignored here, though Unity applies them.
        /// </summary>
        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight)
        {
            lookAtWeight = weight;
        }

        public void SetLookAtPosition(Vector3 lookAtPosition)
        {
            this.lookAtPosition = lookAtPosition;
        }
    }
}
