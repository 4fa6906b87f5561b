// Stand-in for the Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes.ObscuredLong): a long kept XOR-obscured in memory.
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// A long whose value is stored XOR-ed with a per-instance key; both fields are serialized.
    /// </summary>
    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredLong : IEquatable<ObscuredLong>
    {
        [SerializeField]
        private long key;

        [SerializeField]
        private long hidden;

        private ObscuredLong(long value)
        {
            key = ObscuredKey.NextLong();
            hidden = value ^ key;
        }

        internal long Key
        {
            get { return key; }
        }

        internal long Hidden
        {
            get { return hidden; }
        }

        internal static ObscuredLong FromParts(long key, long hidden)
        {
            ObscuredLong result = new ObscuredLong();
            result.key = key;
            result.hidden = hidden;
            return result;
        }

        /// <summary>
        /// Decodes straight from the two fields with no tamper check, whereas the toolkit's
        /// ObscuredLong can report an altered value to its cheating detector.
        /// </summary>
        private long Value
        {
            get { return hidden ^ key; }
        }

        public static implicit operator ObscuredLong(long value)
        {
            return new ObscuredLong(value);
        }

        public static implicit operator long(ObscuredLong value)
        {
            return value.Value;
        }

        public static ObscuredLong operator ++(ObscuredLong value)
        {
            return new ObscuredLong(value.Value + 1);
        }

        public static ObscuredLong operator --(ObscuredLong value)
        {
            return new ObscuredLong(value.Value - 1);
        }

        public bool Equals(ObscuredLong other)
        {
            return Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            if (obj is ObscuredLong)
            {
                return Equals((ObscuredLong)obj);
            }
            if (obj is long)
            {
                return Value == (long)obj;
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
