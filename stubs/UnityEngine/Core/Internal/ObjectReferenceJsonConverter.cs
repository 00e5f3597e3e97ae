// Stand-in helper for UnityEngine.JsonUtility (Unity engine): a UnityEngine.Object inside JSON is written as {"instanceID":n} and read back to the live object with that id.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal sealed class ObjectReferenceJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(Object).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            Object reference = value as Object;
            writer.WriteStartObject();
            writer.WritePropertyName("instanceID");
            writer.WriteValue(reference ? reference.GetInstanceID() : 0);
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            JObject token = JObject.Load(reader);
            int id = token.Value<int?>("instanceID") ?? 0;
            if (id == 0)
            {
                return null;
            }
            if (existingValue is Object existing && existing.GetInstanceID() == id)
            {
                return existing;
            }
            Object found = Object.FindByInstanceId(id);
            return objectType.IsInstanceOfType(found) ? found : null;
        }
    }
}
