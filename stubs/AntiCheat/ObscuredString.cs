// Stand-in for the Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes.ObscuredString): a string kept XOR-obscured in memory.
using System;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// A string whose UTF-16 bytes are stored XOR-ed with a per-instance key (as base64 text, so it
    /// stays plain JSON). hasValue tells a null value from an empty one; an instance made from no
    /// data ({} in JSON) holds null. Converting a null string gives a null reference, as with string.
    /// </summary>
    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public sealed class ObscuredString
    {
        [SerializeField]
        private int key;

        [SerializeField]
        private string hidden;

        [SerializeField]
        private bool hasValue;

        public ObscuredString()
        {
        }

        private ObscuredString(string value)
        {
            key = ObscuredKey.Next();
            hasValue = value != null;
            hidden = hasValue ? Convert.ToBase64String(Scramble(Encoding.Unicode.GetBytes(value), key)) : null;
        }

        internal int Key
        {
            get { return key; }
        }

        internal string Hidden
        {
            get { return hidden; }
        }

        internal bool HasValue
        {
            get { return hasValue; }
        }

        internal static ObscuredString FromParts(int key, string hidden, bool hasValue)
        {
            ObscuredString result = new ObscuredString();
            result.key = key;
            result.hidden = hidden;
            result.hasValue = hasValue;
            return result;
        }

        /// <summary>
        /// Decodes straight from the stored fields with no tamper check, whereas the toolkit's
        /// ObscuredString can report an altered value to its cheating detector.
        /// </summary>
        private string Value
        {
            get
            {
                if (!hasValue)
                {
                    return null;
                }
                if (string.IsNullOrEmpty(hidden))
                {
                    return string.Empty;
                }
                return Encoding.Unicode.GetString(Scramble(Convert.FromBase64String(hidden), key));
            }
        }

        private static byte[] Scramble(byte[] bytes, int key)
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = (byte)(bytes[i] ^ (byte)(key >> ((i % 4) * 8)));
            }
            return bytes;
        }

        public static implicit operator ObscuredString(string value)
        {
            if (value == null)
            {
                return null;
            }
            return new ObscuredString(value);
        }

        public static implicit operator string(ObscuredString value)
        {
            if ((object)value == null)
            {
                return null;
            }
            return value.Value;
        }

        public static bool operator ==(ObscuredString a, ObscuredString b)
        {
            return string.Equals((string)a, (string)b);
        }

        public static bool operator !=(ObscuredString a, ObscuredString b)
        {
            return !string.Equals((string)a, (string)b);
        }

        public override bool Equals(object obj)
        {
            ObscuredString other = obj as ObscuredString;
            if ((object)other != null)
            {
                return string.Equals(Value, other.Value);
            }
            string text = obj as string;
            if (text != null)
            {
                return string.Equals(Value, text);
            }
            return false;
        }

        public override int GetHashCode()
        {
            string value = Value;
            return value == null ? 0 : value.GetHashCode();
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
