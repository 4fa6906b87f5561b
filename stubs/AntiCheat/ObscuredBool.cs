// Stand-in for the Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes.ObscuredBool): a bool kept XOR-obscured in memory.
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// A bool stored as a key-XOR-ed int; both fields are serialized. default(ObscuredBool) is false.
    /// </summary>
    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        [SerializeField]
        private int key;

        [SerializeField]
        private int hidden;

        private ObscuredBool(bool value)
        {
            key = ObscuredKey.Next();
            hidden = (value ? 1 : 0) ^ key;
        }

        internal int Key
        {
            get { return key; }
        }

        internal int Hidden
        {
            get { return hidden; }
        }

        internal static ObscuredBool FromParts(int key, int hidden)
        {
            ObscuredBool result = new ObscuredBool();
            result.key = key;
            result.hidden = hidden;
            return result;
        }

        private bool Value
        {
            get { return (hidden ^ key) != 0; }
        }

        public static implicit operator ObscuredBool(bool value)
        {
            return new ObscuredBool(value);
        }

        public static implicit operator bool(ObscuredBool value)
        {
            return value.Value;
        }

        public bool Equals(ObscuredBool other)
        {
            return Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            if (obj is ObscuredBool)
            {
                return Equals((ObscuredBool)obj);
            }
            if (obj is bool)
            {
                return Value == (bool)obj;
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
    }
}
