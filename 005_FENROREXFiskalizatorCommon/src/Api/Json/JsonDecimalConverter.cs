namespace FENROREX.Fiskalizator.Common.Api.Json
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// Reads a decimal sent as a number or as text with a dot or a comma; empty text is 0.
    /// </summary>
    public class JsonDecimalConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(decimal) || objectType == typeof(decimal?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.Value == null)
                return objectType == typeof(decimal?) ? (object)null : 0m;
            if (reader.Value is string text)
                return Config.GetDecimal(text);
            return Convert.ToDecimal(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value);
        }
    }
}
