// Stand-in for the Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt): an int kept XOR-obscured in memory.
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// An int whose value is stored XOR-ed with a per-instance key. Both are private serialized
    /// fields, so the type round-trips through JsonUtility. default(ObscuredInt) is 0.
    /// </summary>
    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        [SerializeField]
        private int key;

        [SerializeField]
        private int hidden;

        private ObscuredInt(int value)
        {
            key = ObscuredKey.Next();
            hidden = value ^ key;
        }

        internal int Key
        {
            get { return key; }
        }

        internal int Hidden
        {
            get { return hidden; }
        }

        internal static ObscuredInt FromParts(int key, int hidden)
        {
            ObscuredInt result = new ObscuredInt();
            result.key = key;
            result.hidden = hidden;
            return result;
        }

        /// <summary>
        /// Decodes straight from the two fields with no tamper check, whereas the toolkit's
        /// ObscuredInt can report an altered value to its cheating detector.
        /// </summary>
        private int Value
        {
            get { return hidden ^ key; }
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.Value;
        }

        public static ObscuredInt operator ++(ObscuredInt value)
        {
            return new ObscuredInt(value.Value + 1);
        }

        public static ObscuredInt operator --(ObscuredInt value)
        {
            return new ObscuredInt(value.Value - 1);
        }

        public bool Equals(ObscuredInt other)
        {
            return Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            if (obj is ObscuredInt)
            {
                return Equals((ObscuredInt)obj);
            }
            if (obj is int)
            {
                return Value == (int)obj;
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
