// Stand-in for the control and infrastructure library (MobiSystems.Wpf): serialization; "binary" is UTF-8 JSON.
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using MobiSystems.Wpf.Controls.Popups.Helpers;

namespace MobiSystems.Serialization
{
    public static class ObjectSerializer
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static byte[] SerializeToBinary<T>(T value) => JsonSerializer.SerializeToUtf8Bytes(value, options);

        public static T DeserializeFromBinary<T>(byte[] data) => JsonSerializer.Deserialize<T>(data, options);

        public static string SerializeToJson<T>(T value, JsonTypeInfo<T> typeInfo) => JsonSerializer.Serialize(value, typeInfo);
    }

    [JsonSerializable(typeof(Dictionary<string, InfoPopupState>))]
    public partial class JsonSourceGenerationContext : JsonSerializerContext
    {
    }
}
