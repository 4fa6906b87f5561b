// Stand-in for the Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble): a double kept XOR-obscured in memory.
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// A double whose bits are stored XOR-ed with a per-instance key; both fields are serialized.
    /// </summary>
    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredDouble : IEquatable<ObscuredDouble>
    {
        [SerializeField]
        private long key;

        [SerializeField]
        private long hidden;

        private ObscuredDouble(double value)
        {
            key = ObscuredKey.NextLong();
            hidden = BitConverter.DoubleToInt64Bits(value) ^ key;
        }

        internal long Key
        {
            get { return key; }
        }

        internal long Hidden
        {
            get { return hidden; }
        }

        internal static ObscuredDouble FromParts(long key, long hidden)
        {
            ObscuredDouble result = new ObscuredDouble();
            result.key = key;
            result.hidden = hidden;
            return result;
        }

        /// <summary>
        /// Decodes straight from the two fields with no tamper check, whereas the toolkit's
        /// ObscuredDouble can report an altered value to its cheating detector.
        /// </summary>
        private double Value
        {
            get { return BitConverter.Int64BitsToDouble(hidden ^ key); }
        }

        public static implicit operator ObscuredDouble(double value)
        {
            return new ObscuredDouble(value);
        }

        public static implicit operator double(ObscuredDouble value)
        {
            return value.Value;
        }

        public bool Equals(ObscuredDouble other)
        {
            return Value.Equals(other.Value);
        }

        public override bool Equals(object obj)
        {
            if (obj is ObscuredDouble)
            {
                return Equals((ObscuredDouble)obj);
            }
            if (obj is double)
            {
                return Value.Equals((double)obj);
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
