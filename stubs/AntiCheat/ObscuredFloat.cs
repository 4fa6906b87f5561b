// Stand-in for the Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat): a float kept XOR-obscured in memory.
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// A float whose bits are stored XOR-ed with a per-instance key; both fields are serialized.
    /// </summary>
    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>
    {
        [SerializeField]
        private int key;

        [SerializeField]
        private int hidden;

        private ObscuredFloat(float value)
        {
            key = ObscuredKey.Next();
            hidden = BitConverter.SingleToInt32Bits(value) ^ key;
        }

        internal int Key
        {
            get { return key; }
        }

        internal int Hidden
        {
            get { return hidden; }
        }

        internal static ObscuredFloat FromParts(int key, int hidden)
        {
            ObscuredFloat result = new ObscuredFloat();
            result.key = key;
            result.hidden = hidden;
            return result;
        }

        /// <summary>
        /// Decodes straight from the two fields with no tamper check, whereas the toolkit's
        /// ObscuredFloat can report an altered value to its cheating detector.
        /// </summary>
        private float Value
        {
            get { return BitConverter.Int32BitsToSingle(hidden ^ key); }
        }

        public static implicit operator ObscuredFloat(float value)
        {
            return new ObscuredFloat(value);
        }

        public static implicit operator float(ObscuredFloat value)
        {
            return value.Value;
        }

        /// <summary>An obscured int read as a float (a score kept as either).</summary>
        public static implicit operator ObscuredFloat(ObscuredInt value)
        {
            return new ObscuredFloat((int)value);
        }

        public static ObscuredFloat operator ++(ObscuredFloat value)
        {
            return new ObscuredFloat(value.Value + 1f);
        }

        public static ObscuredFloat operator --(ObscuredFloat value)
        {
            return new ObscuredFloat(value.Value - 1f);
        }

        public bool Equals(ObscuredFloat other)
        {
            return Value.Equals(other.Value);
        }

        public override bool Equals(object obj)
        {
            if (obj is ObscuredFloat)
            {
                return Equals((ObscuredFloat)obj);
            }
            if (obj is float)
            {
                return Value.Equals((float)obj);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        public string ToString(string format)
        {
            return Value.ToString(format);
        }
    }
}
