// Stand-in for the Unity engine API (UnityEngine.JsonUtility): Unity's field rules, handed on to Newtonsoft.Json; see README.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        /// Unity writes a null string, list, array or serializable object as "", [] or a blank object, never null.
        private sealed class NoNullValueProvider : IValueProvider
        {
            private readonly IValueProvider inner;
            private readonly Type type;

            internal NoNullValueProvider(IValueProvider inner, Type type)
            {
                this.inner = inner;
                this.type = type;
            }

            public object GetValue(object target)
            {
                object value = inner.GetValue(target);
                return value ?? FieldRules.BlankValue(type, 0);
            }

            public void SetValue(object target, object value)
            {
                inner.SetValue(target, value);
            }
        }

        private sealed class UnityRulesResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                foreach (FieldInfo f in FieldRules.SerializedFields(objectType))
                {
                    // Fields that hold engine objects are left out of the JSON entirely, while
                    // Unity's JsonUtility writes such a reference as an instanceID entry.
                    if (!typeof(Object).IsAssignableFrom(f.FieldType))
                    {
                        members.Add(f);
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                p.Ignored = false;
                p.ValueProvider = new NoNullValueProvider(p.ValueProvider, p.PropertyType);
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (contract.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
                {
                    contract.DefaultCreator = () => FieldRules.NewInstance(objectType);
                }
                return contract;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                if (objectType.IsPrimitive || objectType.IsEnum || objectType == typeof(string) || objectType.IsArray
                    || FieldRules.IsList(objectType) || Nullable.GetUnderlyingType(objectType) != null)
                {
                    return base.CreateContract(objectType);
                }
                if (objectType.Assembly == typeof(object).Assembly && objectType != typeof(object))
                {
                    return base.CreateContract(objectType);
                }
                return CreateObjectContract(objectType);
            }
        }

        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityRulesResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            NullValueHandling = NullValueHandling.Include,
            FloatParseHandling = FloatParseHandling.Double,
            Error = (sender, e) =>
            {
                // Like Unity, a value of the wrong kind leaves its field as it was; only bad JSON text fails.
                if (e.ErrorContext.Member != null && !(e.ErrorContext.Error is JsonReaderException && e.ErrorContext.Error.Message.StartsWith("Unexpected")))
                {
                    e.ErrorContext.Handled = true;
                }
            }
        };

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            // A top-level array or list is written by Newtonsoft.Json as a JSON array here, while
            // Unity's ToJson only handles objects and gives "{}" for an array.
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            object result = FieldRules.NewInstance(type);
            Populate(json, result);
            return result;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null)
            {
                return;
            }
            Populate(json, objectToOverwrite);
        }

        private static void Populate(string json, object target)
        {
            try
            {
                JsonConvert.PopulateObject(json, target, settings);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }
    }
}
