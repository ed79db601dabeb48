/*
 * Holds the v1 data-contract namespace constant and a Json.NET converter that reads loosely
 * written booleans and writes them back as plain JSON booleans.
 */
namespace FENROREX.Fiskalizator.Common
{
    public static class Namespaces
    {
        public const string v1 = "http://fenrorex/fiskalizator/v1";
    }
}

namespace FENROREX.Fiskalizator.Common.Json
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// Reads a boolean sent as true/false, "y"/"n", "1"/"0" or "true"/"false".
    /// </summary>
    public class JsonBoolConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(bool);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null reads as false instead of failing.
            if (reader.Value == null)
                return false;
            // Trimming and lowercasing let " YES " or a JSON true (text "True") match; every other
            // text, such as "n", "0" or "2", gives false.
            string value = reader.Value.ToString().Trim().ToLowerInvariant();
            return value == "true" || value == "y" || value == "1" || value == "yes";
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue((bool)value);
        }
    }
}
