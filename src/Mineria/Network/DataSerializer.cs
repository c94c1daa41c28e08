using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json.Nodes;

namespace Mineria.Network
{
    /// <summary>
    /// The wire format of every value the client and the server exchange: JSON, where a record is an
    /// object keyed by its members' [Column] names, written through ReflectionCache's getters and read
    /// back through its setters. Dates travel as ISO 8601 text, enums and fixed-point figures as numbers,
    /// byte arrays as base64.
    /// </summary>
    public sealed class DataSerializer
    {
        private static readonly DataSerializer instance = new DataSerializer();
        /// <summary>
        /// Per-type map of writable members, built on first use and kept for the life of the
        /// process. Access is guarded by locking this dictionary itself.
        /// </summary>
        private static readonly Dictionary<Type, Dictionary<string, KeyValuePair<Type, ReflectionCache.ValueSetter>>> setters = new Dictionary<Type, Dictionary<string, KeyValuePair<Type, ReflectionCache.ValueSetter>>>();

        public static DataSerializer GetInstance()
        {
            return instance;
        }

        public static string Serialize<T>(T value)
        {
            JsonNode node = ToNode(value);
            return node == null ? "null" : node.ToJsonString();
        }

        public static T Deserialize<T>(string text)
        {
            return (T)FromNode(JsonNode.Parse(text), typeof(T));
        }

        public DateTime ParseDateTime(string text)
        {
            return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        public static JsonNode ToNode(object value)
        {
            switch (value)
            {
                case null: return null;
                // A JsonNode can have only one parent, so it is cloned. Adding the caller's node
                // to a second tree would throw.
                case JsonNode node: return node.DeepClone();
                // The case order matters. string, byte[] and IDictionary are all IEnumerable and
                // must be matched before the list case. Otherwise a string would be written as an
                // array of chars and bytes as an array of numbers.
                case string text: return JsonValue.Create(text);
                case bool flag: return JsonValue.Create(flag);
                // The "o" format keeps ticks and Kind, and ParseDateTime reads it back with
                // RoundtripKind, so a UTC time comes back as UTC.
                case DateTime time: return JsonValue.Create(time.ToString("o", CultureInfo.InvariantCulture));
                case Enum code: return JsonValue.Create(Convert.ToInt64(code, CultureInfo.InvariantCulture));
                // The float goes through its shortest round-trip text before widening. Widened
                // directly, 0.1f becomes 0.10000000149011612; this way it becomes 0.1.
                case float single: return JsonValue.Create(double.Parse(single.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
                case double number: return JsonValue.Create(number);
                // Fixed-point figures travel as double, so they carry only double precision.
                case Mineria.Data.Fix64 figure: return JsonValue.Create((double)figure);
                case decimal number: return JsonValue.Create(number);
                case byte[] bytes: return JsonValue.Create(Convert.ToBase64String(bytes));
                case IDictionary map:
                    JsonObject entries = new JsonObject();
                    foreach (DictionaryEntry entry in map)
                    {
                        entries[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = ToNode(entry.Value);
                    }
                    return entries;
                case IEnumerable list:
                    JsonArray items = new JsonArray();
                    foreach (object item in list)
                    {
                        items.Add(ToNode(item));
                    }
                    return items;
            }
            // Remaining primitives such as int, long, byte and char go out as Int64. A ulong above
            // long.MaxValue throws OverflowException.
            if (value.GetType().IsPrimitive)
            {
                return JsonValue.Create(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            // Any other object becomes a record keyed the way GetMembers names its members.
            JsonObject record = new JsonObject();
            foreach (ResourceEntry member in ReflectionCache.Instance.GetMembers(value.GetType()))
            {
                record[member.Key] = ToNode(member.Descriptor(value));
            }
            return record;
        }

        public static object FromNode(JsonNode node, Type type)
        {
            Type plain = Nullable.GetUnderlyingType(type);
            // A missing node or a JSON null gives default(T) for plain value types and null
            // otherwise. For example, int gets 0 and int? gets null.
            if (node == null || node.GetValueKind() == System.Text.Json.JsonValueKind.Null)
            {
                return type.IsValueType && plain == null ? Activator.CreateInstance(type) : null;
            }
            type = plain ?? type;
            if (type == typeof(JsonNode) || type == typeof(object))
            {
                return node.DeepClone();
            }
            if (type == typeof(string))
            {
                // A JSON string gives its text. Any other node gives its JSON text instead, so the
                // number 5 becomes "5".
                return node is JsonValue value && value.TryGetValue(out string text) ? text : node.ToJsonString();
            }
            if (type == typeof(bool))
            {
                return node.GetValue<bool>();
            }
            if (type == typeof(DateTime))
            {
                return instance.ParseDateTime(node.GetValue<string>());
            }
            if (type == typeof(byte[]))
            {
                return Convert.FromBase64String(node.GetValue<string>());
            }
            if (type.IsEnum)
            {
                // Read through decimal, so 3, "3" and 3.0 all work. A fractional part is
                // truncated.
                return Enum.ToObject(type, decimal.ToInt64(ParseNumber(node)));
            }
            if (type == typeof(Mineria.Data.Fix64))
            {
                // Parsed from the raw JSON text, so a number sent quoted fails here. ParseNumber
                // strips quotes, but this path does not.
                return (Mineria.Data.Fix64)double.Parse(node.ToJsonString(), CultureInfo.InvariantCulture);
            }
            if (type == typeof(float) || type == typeof(double))
            {
                return Convert.ChangeType(double.Parse(node.ToJsonString(), CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                // Convert rounds decimal to integer half to even, so 2.5 gives 2 and 3.5 gives 4.
                // Out-of-range values throw OverflowException.
                return Convert.ChangeType(ParseNumber(node), type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray)
            {
                JsonArray items = node.AsArray();
                Array array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(FromNode(items[i], type.GetElementType()), i);
                }
                return array;
            }
            // Every non-array type read here must be constructible by ReflectionCache, including
            // dictionaries and lists.
            object result = ReflectionCache.Instance.CreateInstance(type);
            if (result is IDictionary map)
            {
                Type[] kinds = type.GetGenericArguments();
                foreach (KeyValuePair<string, JsonNode> entry in node.AsObject())
                {
                    // JSON object keys are always strings. ToNode writes enum keys as their names,
                    // and Enum.Parse reads those names back.
                    object key = kinds[0].IsEnum ? Enum.Parse(kinds[0], entry.Key) : Convert.ChangeType(entry.Key, kinds[0], CultureInfo.InvariantCulture);
                    map[key] = FromNode(entry.Value, kinds[1]);
                }
            }
            else if (result is IList list)
            {
                foreach (JsonNode item in node.AsArray())
                {
                    list.Add(FromNode(item, type.GetGenericArguments()[0]));
                }
            }
            else
            {
                // Any other type is filled as a record.
                Populate(result, node.AsObject());
            }
            return result;
        }

        /// <summary>
        /// Sets the target's members that the record names, as reading the record into a new object would.
        /// </summary>
        public static void Populate(object target, JsonObject record)
        {
            Dictionary<string, KeyValuePair<Type, ReflectionCache.ValueSetter>> members = GetSetters(target.GetType());
            foreach (KeyValuePair<string, JsonNode> entry in record)
            {
                KeyValuePair<Type, ReflectionCache.ValueSetter> member;
                if (members.TryGetValue(entry.Key, out member))
                {
                    // Keys that match no writable member are skipped, and members the record does
                    // not name keep their current value.
                    member.Value(target, FromNode(entry.Value, member.Key));
                }
            }
        }

        private static decimal ParseNumber(JsonNode node)
        {
            // Quotes are trimmed so a number sent as a string still parses. Float style allows an
            // exponent, so "1e3" gives 1000.
            return decimal.Parse(node.ToJsonString().Trim('"'), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The writable members of a type by the key GetMembers writes them under: the [Column] name,
        /// or else the member's own name; [Exposed] members are left out as there.
        /// </summary>
        private static Dictionary<string, KeyValuePair<Type, ReflectionCache.ValueSetter>> GetSetters(Type type)
        {
            lock (setters)
            {
                Dictionary<string, KeyValuePair<Type, ReflectionCache.ValueSetter>> members;
                if (!setters.TryGetValue(type, out members))
                {
                    members = new Dictionary<string, KeyValuePair<Type, ReflectionCache.ValueSetter>>();
                    foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                    {
                        ReflectionCache.ValueSetter setter = ReflectionCache.CreatePropertySetter(type, property);
                        // Indexers, [Exposed] properties and properties for which no setter is
                        // made are all left out.
                        if (setter != null && property.GetIndexParameters().Length == 0 && !property.IsDefined(typeof(ExposedAttribute), false))
                        {
                            members[GetKey(property)] = new KeyValuePair<Type, ReflectionCache.ValueSetter>(property.PropertyType, setter);
                        }
                    }
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                    {
                        // readonly fields are never written.
                        if (!field.IsInitOnly && !field.IsDefined(typeof(ExposedAttribute), false))
                        {
                            // Fields are added after properties, so a field replaces a property
                            // that has the same key.
                            members[GetKey(field)] = new KeyValuePair<Type, ReflectionCache.ValueSetter>(field.FieldType, ReflectionCache.CreateFieldSetter(type, field));
                        }
                    }
                    setters[type] = members;
                }
                return members;
            }
        }

        private static string GetKey(MemberInfo member)
        {
            ColumnAttribute column = (ColumnAttribute)Attribute.GetCustomAttribute(member, typeof(ColumnAttribute), false);
            // Without [Column], the key is the member's declared name.
            return column != null ? column.GetColumnName() : member.Name;
        }
    }
}
