// Unity engine stand-in: fills an object's serialized fields from JSON the way JsonUtility/asset loading does
// (public fields; public settable properties of engine types; missing arrays become empty, missing
// [Serializable] class fields get a new instance). An engine object given inline as JSON is created and filled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    static class JsonFill
    {
        public static void Fill(object target, JsonElement json)
        {
            Type type = target.GetType();
            bool engine = type.Assembly == typeof(Object).Assembly;
            // Only public fields are filled; unlike Unity's serializer, private fields marked
            // [SerializeField] are left untouched.
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.IsInitOnly || f.IsNotSerialized) continue;
                if (json.TryGetProperty(f.Name, out JsonElement v)) f.SetValue(target, Convert(v, f.FieldType));
                else if (f.GetValue(target) == null) f.SetValue(target, Empty(f.FieldType));
            }
            if (!engine) return;
            foreach (PropertyInfo p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                if (p.CanWrite && p.GetIndexParameters().Length == 0 && json.TryGetProperty(p.Name, out JsonElement v))
                    p.SetValue(target, Convert(v, p.PropertyType));
        }

        // As Unity's serializer leaves a component: public arrays and lists empty, [Serializable] class fields created.
        public static void SerializedDefaults(object target)
        {
            foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (!f.IsInitOnly && !f.IsNotSerialized && f.DeclaringType.Assembly != typeof(Object).Assembly && f.GetValue(target) == null &&
                    !(f.FieldType.IsArray && f.FieldType.GetElementType().IsArray))
                    f.SetValue(target, Empty(f.FieldType));
        }

        static object Empty(Type t)
        {
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null)
                return Activator.CreateInstance(t);
            return null;
        }

        public static object Convert(JsonElement v, Type t)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt64());
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetInt32() != 0);
            if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(v.GetDouble(), t);
            if (t.IsArray)
            {
                Type e = t.GetElementType();
                var arr = Array.CreateInstance(e, v.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in v.EnumerateArray()) arr.SetValue(Convert(item, e), i++);
                return arr;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (JsonElement item in v.EnumerateArray()) list.Add(Convert(item, t.GetGenericArguments()[0]));
                return list;
            }
            if (v.ValueKind != JsonValueKind.Object) return null;
            object obj = Activator.CreateInstance(t, true);
            if (t.IsValueType)
            {
                // structs such as Vector2 and Rect: fields or properties by name
                foreach (JsonProperty p in v.EnumerateObject())
                {
                    FieldInfo f = t.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public);
                    if (f != null) { f.SetValue(obj, Convert(p.Value, f.FieldType)); continue; }
                    PropertyInfo pi = t.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
                    if (pi != null && pi.CanWrite) pi.SetValue(obj, Convert(p.Value, pi.PropertyType));
                }
                return obj;
            }
            Fill(obj, v);
            return obj;
        }
    }

    public class ScriptableObject : Object { }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this(Array.Empty<byte>()) { }
        internal TextAsset(byte[] data) { this.data = data; }
        /// <summary>
        /// Only bytes is offered; Unity's TextAsset also exposes the contents as text.
        /// </summary>
        public byte[] bytes => data;
    }
}
