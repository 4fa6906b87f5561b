// Stand-in for the Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes): how JSON (JsonUtility, Newtonsoft) reads and writes the obscured types.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Writes an obscured value in its serialized-field shape ({"key":..,"hidden":..}, plus
    /// "hasValue" for a string), so saved files keep the value obscured. Reads that shape, and
    /// also a plain value (5, 2.5, true, "text") as a hand-written data file would hold it.
    /// </summary>
    public sealed class ObscuredJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ObscuredInt) || objectType == typeof(ObscuredLong)
                || objectType == typeof(ObscuredFloat) || objectType == typeof(ObscuredDouble)
                || objectType == typeof(ObscuredBool) || objectType == typeof(ObscuredString);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            if (value is ObscuredInt)
            {
                WriteParts(writer, ((ObscuredInt)value).Key, ((ObscuredInt)value).Hidden);
            }
            else if (value is ObscuredLong)
            {
                WriteParts(writer, ((ObscuredLong)value).Key, ((ObscuredLong)value).Hidden);
            }
            else if (value is ObscuredFloat)
            {
                WriteParts(writer, ((ObscuredFloat)value).Key, ((ObscuredFloat)value).Hidden);
            }
            else if (value is ObscuredDouble)
            {
                WriteParts(writer, ((ObscuredDouble)value).Key, ((ObscuredDouble)value).Hidden);
            }
            else if (value is ObscuredBool)
            {
                WriteParts(writer, ((ObscuredBool)value).Key, ((ObscuredBool)value).Hidden);
            }
            else
            {
                ObscuredString text = (ObscuredString)value;
                WriteParts(writer, text.Key, text.Hidden);
                writer.WritePropertyName("hasValue");
                writer.WriteValue(text.HasValue);
            }
            writer.WriteEndObject();
        }

        private static void WriteParts(JsonWriter writer, object key, object hidden)
        {
            writer.WritePropertyName("key");
            writer.WriteValue(key);
            writer.WritePropertyName("hidden");
            writer.WriteValue(hidden);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken token = JToken.Load(reader);
            if (token.Type == JTokenType.Null)
            {
                return objectType == typeof(ObscuredString) ? null : Activator.CreateInstance(objectType);
            }
            JObject parts = token as JObject;
            if (parts != null)
            {
                return FromParts(parts, objectType);
            }
            if (objectType == typeof(ObscuredInt))
            {
                return (ObscuredInt)token.Value<int>();
            }
            if (objectType == typeof(ObscuredLong))
            {
                return (ObscuredLong)token.Value<long>();
            }
            if (objectType == typeof(ObscuredFloat))
            {
                return (ObscuredFloat)token.Value<float>();
            }
            if (objectType == typeof(ObscuredDouble))
            {
                return (ObscuredDouble)token.Value<double>();
            }
            if (objectType == typeof(ObscuredBool))
            {
                return (ObscuredBool)token.Value<bool>();
            }
            return (ObscuredString)token.Value<string>();
        }

        private static object FromParts(JObject parts, Type objectType)
        {
            JToken key = parts["key"];
            JToken hidden = parts["hidden"];
            if (objectType == typeof(ObscuredInt))
            {
                return ObscuredInt.FromParts(Int(key), Int(hidden));
            }
            if (objectType == typeof(ObscuredLong))
            {
                return ObscuredLong.FromParts(Long(key), Long(hidden));
            }
            if (objectType == typeof(ObscuredFloat))
            {
                return ObscuredFloat.FromParts(Int(key), Int(hidden));
            }
            if (objectType == typeof(ObscuredDouble))
            {
                return ObscuredDouble.FromParts(Long(key), Long(hidden));
            }
            if (objectType == typeof(ObscuredBool))
            {
                return ObscuredBool.FromParts(Int(key), Int(hidden));
            }
            JToken hasValue = parts["hasValue"];
            bool has = hasValue != null && hasValue.Type == JTokenType.Boolean && hasValue.Value<bool>();
            string hiddenText = hidden == null || hidden.Type == JTokenType.Null ? null : hidden.Value<string>();
            return ObscuredString.FromParts(Int(key), hiddenText, has);
        }

        private static int Int(JToken token)
        {
            return token == null || token.Type == JTokenType.Null ? 0 : token.Value<int>();
        }

        private static long Long(JToken token)
        {
            return token == null || token.Type == JTokenType.Null ? 0L : token.Value<long>();
        }
    }
}
