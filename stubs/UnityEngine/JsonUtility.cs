/* Stand-in for UnityEngine.JsonUtility (Unity engine JSON serializer), following Unity's serialization rules:
 * the fields written are the public ones and the [SerializeField] private ones that are neither static, readonly
 * nor [NonSerialized]; their types must be primitives, strings, enums (written as numbers), Unity value types
 * (Vector2, Color, ...), [Serializable] classes and structs (nulls written as default instances, nesting cut at
 * depth 10) and arrays or List<T> of those. Properties, dictionaries and other framework types are skipped.
 * ISerializationCallbackReceiver.OnBeforeSerialize / OnAfterDeserialize are called around each object. */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// This stub offers ToJson and FromJson only; Unity's JsonUtility also has FromJsonOverwrite,
    /// which fills an existing object, and there is no such method here.
    /// </summary>
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return string.Empty;
            Type type = obj.GetType();
            if (!IsObjectType(type) && !typeof(Object).IsAssignableFrom(type)) return "{}";
            var writer = new Writer(prettyPrint);
            writer.WriteObject(obj, 0);
            return writer.ToString();
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (type == null) throw new ArgumentNullException("type");
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true });
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                    throw new ArgumentException("JSON must represent an object type.");
                object result = CreateInstance(type);
                ReadFields(doc.RootElement, result, 0);
                return result;
            }
        }

        // --- Which fields and types are serialized ---

        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] SerializedFields(Type type)
        {
            lock (s_Fields)
            {
                FieldInfo[] cached;
                if (s_Fields.TryGetValue(type, out cached)) return cached;
                var chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                {
                    // Engine base classes (Object, Component, MonoBehaviour ...) hold no serialized script data.
                    if (t.Assembly == typeof(JsonUtility).Assembly && typeof(Object).IsAssignableFrom(t)) break;
                    chain.Add(t);
                }
                chain.Reverse();
                var fields = new List<FieldInfo>();
                foreach (Type t in chain)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                        if (!IsFieldType(f.FieldType)) continue;
                        fields.Add(f);
                    }
                }
                cached = fields.ToArray();
                s_Fields[type] = cached;
                return cached;
            }
        }

        static bool IsFieldType(Type t)
        {
            Type element = ElementType(t);
            if (element != null) return IsElementType(element);
            return IsElementType(t);
        }

        // The element type of an array or List<T>, or null when t is neither.
        static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : typeof(void);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        static bool IsElementType(Type t)
        {
            if (t == typeof(void)) return false;
            if (IsPrimitive(t) || t.IsEnum) return true;
            if (ElementType(t) != null) return false;
            return IsObjectType(t);
        }

        static bool IsPrimitive(Type t)
        {
            return t == typeof(string) || t == typeof(bool) || t == typeof(int) || t == typeof(float) || t == typeof(double)
                || t == typeof(long) || t == typeof(uint) || t == typeof(ulong) || t == typeof(short) || t == typeof(ushort)
                || t == typeof(byte) || t == typeof(sbyte) || t == typeof(char);
        }

        // A [Serializable] class or struct of the game or the engine (not a framework type, not a UnityEngine.Object).
        static bool IsObjectType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t.IsPointer || t.IsAbstract || t.IsInterface || t.ContainsGenericParameters) return false;
            if (t == typeof(string) || t.IsArray || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (typeof(Object).IsAssignableFrom(t)) return false;
            if (t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System.", StringComparison.Ordinal))) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CreateInstance(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        // --- Writing ---

        sealed class Writer
        {
            readonly StringBuilder m_Text = new StringBuilder();
            readonly bool m_Pretty;
            int m_Indent;

            public Writer(bool pretty) { m_Pretty = pretty; }

            public override string ToString() { return m_Text.ToString(); }

            public void WriteObject(object obj, int depth)
            {
                var receiver = obj as ISerializationCallbackReceiver;
                if (receiver != null) receiver.OnBeforeSerialize();
                if (obj is Rect)
                {
                    Rect r = (Rect)obj;
                    WriteMembers(new[] { "x", "y", "width", "height" }, new object[] { r.x, r.y, r.width, r.height }, depth);
                    return;
                }
                FieldInfo[] fields = SerializedFields(obj.GetType());
                var names = new List<string>();
                var values = new List<object>();
                var types = new List<Type>();
                foreach (FieldInfo f in fields)
                {
                    // Nested classes deeper than Unity's limit are left out.
                    if (depth >= MaxDepth && ElementTypeOrSelf(f.FieldType) is Type et && IsObjectType(et)) continue;
                    names.Add(f.Name);
                    values.Add(f.GetValue(obj));
                    types.Add(f.FieldType);
                }
                WriteMembers(names.ToArray(), values.ToArray(), depth, types.ToArray());
            }

            void WriteMembers(string[] names, object[] values, int depth, Type[] types = null)
            {
                m_Text.Append('{');
                m_Indent++;
                for (int i = 0; i < names.Length; i++)
                {
                    if (i > 0) m_Text.Append(',');
                    NewLine();
                    WriteString(names[i]);
                    m_Text.Append(m_Pretty ? ": " : ":");
                    WriteValue(values[i], types != null ? types[i] : values[i].GetType(), depth);
                }
                m_Indent--;
                if (names.Length > 0) NewLine();
                m_Text.Append('}');
            }

            void WriteValue(object value, Type type, int depth)
            {
                Type element = ElementType(type);
                if (element != null)
                {
                    m_Text.Append('[');
                    m_Indent++;
                    bool first = true;
                    if (value != null)
                    {
                        foreach (object item in (IEnumerable)value)
                        {
                            if (!first) m_Text.Append(',');
                            first = false;
                            NewLine();
                            WriteValue(item, element, depth);
                        }
                    }
                    m_Indent--;
                    if (!first) NewLine();
                    m_Text.Append(']');
                    return;
                }
                if (type == typeof(string)) { WriteString((string)value ?? string.Empty); return; }
                if (type == typeof(bool)) { m_Text.Append((bool)value ? "true" : "false"); return; }
                if (type == typeof(float)) { WriteFloat((float)value); return; }
                if (type == typeof(double)) { WriteDouble((double)value); return; }
                if (type == typeof(char)) { m_Text.Append(((int)(char)value).ToString(CultureInfo.InvariantCulture)); return; }
                if (type.IsEnum)
                {
                    m_Text.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
                    return;
                }
                if (type.IsPrimitive) { m_Text.Append(Convert.ToString(value, CultureInfo.InvariantCulture)); return; }
                WriteObject(value ?? CreateInstance(type), depth + 1);
            }

            void WriteFloat(float f)
            {
                // Finite values are written in the shortest round-trip form, so a whole number
                // such as 1f comes out as 1, whereas Unity writes it with a decimal point, as 1.0.
                if (float.IsNaN(f) || float.IsInfinity(f)) WriteString(f.ToString(CultureInfo.InvariantCulture));
                else m_Text.Append(f.ToString("R", CultureInfo.InvariantCulture));
            }

            void WriteDouble(double d)
            {
                if (double.IsNaN(d) || double.IsInfinity(d)) WriteString(d.ToString(CultureInfo.InvariantCulture));
                else m_Text.Append(d.ToString("R", CultureInfo.InvariantCulture));
            }

            void WriteString(string s)
            {
                m_Text.Append('"');
                foreach (char c in s)
                {
                    switch (c)
                    {
                        case '"': m_Text.Append("\\\""); break;
                        case '\\': m_Text.Append("\\\\"); break;
                        case '\n': m_Text.Append("\\n"); break;
                        case '\r': m_Text.Append("\\r"); break;
                        case '\t': m_Text.Append("\\t"); break;
                        case '\b': m_Text.Append("\\b"); break;
                        case '\f': m_Text.Append("\\f"); break;
                        default:
                            if (c < ' ') m_Text.Append("\\u").Append(((int)c).ToString("x4"));
                            else m_Text.Append(c);
                            break;
                    }
                }
                m_Text.Append('"');
            }

            void NewLine()
            {
                if (!m_Pretty) return;
                m_Text.Append('\n');
                m_Text.Append(' ', m_Indent * 4);
            }
        }

        static Type ElementTypeOrSelf(Type t)
        {
            Type e = ElementType(t);
            return e ?? t;
        }

        // --- Reading ---

        static void ReadFields(JsonElement json, object target, int depth)
        {
            if (target is Rect)
            {
                // target is a boxed Rect; its fields are private, so it is rebuilt from x, y, width, height.
                Rect r = (Rect)target;
                JsonElement v;
                if (json.TryGetProperty("x", out v) && v.ValueKind == JsonValueKind.Number) r.x = (float)v.GetDouble();
                if (json.TryGetProperty("y", out v) && v.ValueKind == JsonValueKind.Number) r.y = (float)v.GetDouble();
                if (json.TryGetProperty("width", out v) && v.ValueKind == JsonValueKind.Number) r.width = (float)v.GetDouble();
                if (json.TryGetProperty("height", out v) && v.ValueKind == JsonValueKind.Number) r.height = (float)v.GetDouble();
                foreach (FieldInfo f in typeof(Rect).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                    f.SetValue(target, f.GetValue(r));
                return;
            }
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                JsonElement value;
                if (!json.TryGetProperty(f.Name, out value)) continue;
                object result;
                if (TryRead(value, f.FieldType, f.GetValue(target), depth, out result))
                    f.SetValue(target, result);
            }
            var receiver = target as ISerializationCallbackReceiver;
            if (receiver != null) receiver.OnAfterDeserialize();
        }

        static bool TryRead(JsonElement json, Type type, object existing, int depth, out object result)
        {
            result = null;
            Type element = ElementType(type);
            if (element != null)
            {
                if (json.ValueKind != JsonValueKind.Array) return false;
                var items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (JsonElement item in json.EnumerateArray())
                {
                    object value;
                    if (!TryRead(item, element, null, depth, out value)) value = DefaultOf(element);
                    items.Add(value);
                }
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, items.Count);
                    items.CopyTo(array, 0);
                    result = array;
                }
                else result = items;
                return true;
            }
            if (type == typeof(string))
            {
                if (json.ValueKind != JsonValueKind.String) return false;
                result = json.GetString();
                return true;
            }
            if (type == typeof(bool))
            {
                if (json.ValueKind == JsonValueKind.True) { result = true; return true; }
                if (json.ValueKind == JsonValueKind.False) { result = false; return true; }
                return false;
            }
            if (type == typeof(float) || type == typeof(double))
            {
                double d;
                if (json.ValueKind == JsonValueKind.Number) d = json.GetDouble();
                else if (json.ValueKind != JsonValueKind.String || !double.TryParse(json.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return false;
                result = type == typeof(float) ? (object)(float)d : d;
                return true;
            }
            if (type.IsPrimitive || type.IsEnum)
            {
                if (json.ValueKind != JsonValueKind.Number) return false;
                Type integral = type.IsEnum ? Enum.GetUnderlyingType(type) : type;
                object number;
                long l;
                ulong ul;
                if (json.TryGetInt64(out l)) number = l;
                else if (json.TryGetUInt64(out ul)) number = ul;
                else number = (long)json.GetDouble();
                if (integral == typeof(char)) number = Convert.ToInt32(number, CultureInfo.InvariantCulture);
                object converted;
                try
                {
                    converted = Convert.ChangeType(number, integral == typeof(char) ? typeof(int) : integral, CultureInfo.InvariantCulture);
                }
                catch (OverflowException)
                {
                    return false;
                }
                if (integral == typeof(char)) converted = (char)(int)converted;
                result = type.IsEnum ? Enum.ToObject(type, converted) : converted;
                return true;
            }
            if (json.ValueKind != JsonValueKind.Object) return false;
            if (depth + 1 > MaxDepth) return false;
            object target = existing != null && !type.IsValueType ? existing : (existing ?? CreateInstance(type));
            ReadFields(json, target, depth + 1);
            result = target;
            return true;
        }

        static object DefaultOf(Type t)
        {
            if (t == typeof(string)) return string.Empty;
            if (t.IsValueType) return Activator.CreateInstance(t);
            return CreateInstance(t);
        }
    }
}
