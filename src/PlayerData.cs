/*
 * Keeps one instance of the save data of type T. The first Instance access deserializes the JSON
 * file, or makes a new T when the file is missing or unreadable, and then calls Initialize either
 * way; Save writes the whole object back. Json.NET is tuned by two pieces: a contract resolver
 * that stores types from T's assembly as raw fields, and a converter that keeps the runtime type
 * of each value in object-valued dictionaries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

/// <summary>
/// The player's saved data: loaded on first use from a file under Application.persistentDataPath, written back by Save().
/// </summary>
public class PlayerData<T> where T : class, IPlayerSavedData, new()
{
    private const string FileName = "PlayerData.json";

    public static PlayerData<T> Instance
    {
        get { return GenericSingleton<PlayerData<T>>.Instance; }
    }

    public T SavedData { get; private set; }

    public PlayerData()
    {
        // A null from Load means no usable file, so the defaults come from T's constructor.
        SavedData = Load() ?? new T();
        SavedData.Initialize();
    }

    private static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, FileName); }
    }

    private static JsonSerializerSettings Settings
    {
        get
        {
            // The settings are built anew on each access. Auto type names record a value's type
            // only where it differs from the declared type. Reference preservation writes an
            // object shared by several fields once and restores it as one shared instance.
            var settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                PreserveReferencesHandling = PreserveReferencesHandling.Objects,
                ContractResolver = new FieldContractResolver(),
                Formatting = Formatting.Indented
            };
            settings.Converters.Add(new TypedValuesConverter());
            return settings;
        }
    }

    private static T Load()
    {
        if (!File.Exists(FilePath))
        {
            return null;
        }
        try
        {
            // Any exception here is caught below, including an unknown type name thrown from
            // TypedValuesConverter, so a damaged file leads to fresh data rather than a crash.
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(FilePath), Settings);
        }
        catch (Exception e)
        {
            Debug.LogError("Saved data could not be read: " + e.Message);
            return null;
        }
    }

    public void Save()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(FilePath, JsonConvert.SerializeObject(SavedData, Settings));
    }

    /// <summary>
    /// Keeps the game's [Serializable] classes as their fields, private ones too, and builds them without a constructor.
    /// </summary>
    private class FieldContractResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            // Types from other assemblies, such as Unity or .NET types, keep Json.NET's default
            // member selection.
            if (objectType.Assembly != typeof(T).Assembly)
            {
                return base.GetSerializableMembers(objectType);
            }
            var fields = new List<MemberInfo>();
            // Walks from the type up to object and collects the fields each level declares, so
            // private fields of base classes are included, each once; properties are not stored
            // for these types.
            for (Type type = objectType; type != null && type != typeof(object); type = type.BaseType)
            {
                fields.AddRange(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(field => !field.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(field.FieldType)));
            }
            return fields;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            // Forces every chosen field to be read and written, even when it is private or
            // readonly.
            property.Readable = true;
            property.Writable = true;
            return property;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            JsonObjectContract contract = base.CreateObjectContract(objectType);
            if (objectType.Assembly == typeof(T).Assembly)
            {
                // GetUninitializedObject runs no constructor and no field initializer, so any
                // field absent from the JSON is left zero or null.
                contract.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
                contract.DefaultCreatorNonPublic = false;
            }
            return contract;
        }
    }

    /// <summary>
    /// Writes each value of a dictionary of objects with its type, so that it reads back as the same type; a null reads back empty.
    /// </summary>
    private class TypedValuesConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(Dictionary<,>)
                && objectType.GetGenericArguments()[1] == typeof(object);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            foreach (DictionaryEntry entry in (IDictionary)value)
            {
                writer.WritePropertyName(entry.Key.ToString());
                writer.WriteStartObject();
                writer.WritePropertyName("type");
                // For example, a value 5 under key 3 is written as "3": {"type": System.Int32's
                // assembly-qualified name, "value": 5}; a null value gets a null type.
                writer.WriteValue(entry.Value == null ? null : entry.Value.GetType().AssemblyQualifiedName);
                writer.WritePropertyName("value");
                serializer.Serialize(writer, entry.Value, entry.Value == null ? typeof(object) : entry.Value.GetType());
                writer.WriteEndObject();
            }
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var dictionary = (IDictionary)Activator.CreateInstance(objectType);
            Type keyType = objectType.GetGenericArguments()[0];
            if (reader.TokenType == JsonToken.Null)
            {
                return dictionary;
            }
            reader.Read();
            while (reader.TokenType == JsonToken.PropertyName)
            {
                // Keys were written with ToString, so enum keys come back by name and other keys
                // come back through Convert.ChangeType; this and the reads below depend on
                // WriteJson's exact layout, with type before value.
                object key = keyType.IsEnum ? Enum.Parse(keyType, (string)reader.Value) : Convert.ChangeType(reader.Value, keyType);
                // These three reads move to the entry's object start, then the "type" name, then
                // its value.
                reader.Read();
                reader.Read();
                reader.Read();
                var typeName = (string)reader.Value;
                // Moves past the "value" name to the value's first token, which Deserialize
                // consumes; a null value is a single Null token, so the positions stay aligned.
                reader.Read();
                reader.Read();
                dictionary[key] = typeName == null ? null : serializer.Deserialize(reader, Type.GetType(typeName, true));
                // Steps to the entry's end, then to the next key or to the dictionary's end, which
                // stops the loop.
                reader.Read();
                reader.Read();
            }
            return dictionary;
        }
    }
}

/// <summary>
/// The game's saved data, as PlayServicesManager and SoundManager reach it.
/// </summary>
public static class PlayerData
{
    /// <summary>
    /// This is the same singleton as
    /// GenericSingleton&lt;PlayerData&lt;PlayerSavedData&gt;&gt;.Instance, which BoosterParameters
    /// reads directly.
    /// </summary>
    public static PlayerData<PlayerSavedData> Instance
    {
        get { return PlayerData<PlayerSavedData>.Instance; }
    }
}
