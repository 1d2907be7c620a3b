/*
 * Lets System.Text.Json read and write dictionary types as a JSON array of {"Key":…,"Value":…}
 * objects, so keys need not be strings. The factory accepts reference types that have dictionary
 * key and value types and a public parameterless constructor. For each such type it builds a
 * closed DictionaryAsArrayConverter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using System.Text.Json;
using System;
using System.Reflection;

namespace PrincessStudioDefinition.Utility
{
    public class DictionaryConverterFactory : JsonConverterFactory
    {
        public override bool CanConvert(Type typeToConvert)
        {
            return typeToConvert.IsClass
                && typeToConvert.GetDictionaryKeyValueType() != null
                && typeToConvert.GetConstructor(Type.EmptyTypes) != null;
        }

        public override JsonConverter? CreateConverter(Type typeToConvert, JsonSerializerOptions options)
        {
            var keyValueType = typeToConvert.GetDictionaryKeyValueType() ?? throw new InvalidOperationException();
            // Closes the three-parameter converter over the concrete type and the key and value
            // types that GetDictionaryKeyValueType finds.
            return Activator.CreateInstance(typeof(DictionaryAsArrayConverter<,,>).MakeGenericType(typeToConvert, keyValueType.Key, keyValueType.Value)) as JsonConverter;
        }
    }

    public class DictionaryAsArrayConverter<TKey, TValue> : DictionaryAsArrayConverter<Dictionary<TKey, TValue>, TKey, TValue>
        where TKey : notnull
    {
    }

    public class DictionaryAsArrayConverter<TDictionary, TKey, TValue> : JsonConverter<TDictionary>
        where TDictionary : class, IDictionary<TKey, TValue>, new()
        where TKey : notnull
    {
        public override TDictionary? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            var list = JsonSerializer.Deserialize<List<KeyValueDTO>>(ref reader, options);
            if (list == null) return default;
            // An exact Dictionary<TKey, TValue> is presized to the array length, and other types
            // use their parameterless constructor.
            var dictionary = (typeToConvert == typeof(Dictionary<TKey, TValue>)) ? (new Dictionary<TKey, TValue>(list.Count) as TDictionary) : (new TDictionary());
            foreach (var pair in list)
            {
                // Add throws on a repeated key, so an array with duplicate keys fails to read.
                dictionary.Add(pair.Key, pair.Value);
            }
            return dictionary;
        }

        public override void Write(Utf8JsonWriter writer, TDictionary value, JsonSerializerOptions options)
        {
            // The names Key and Value pass through the options' naming policy, so a camelCase
            // policy writes key and value.
            JsonSerializer.Serialize(writer, value.Select(p => new KeyValueDTO { Key = p.Key, Value = p.Value }), options);
        }

        private struct KeyValueDTO
        {
            public TKey Key { get; set; }
            public TValue Value { get; set; }
        }
    }
}
