/*
 * Reads and writes decimal and decimal? JSON values for Newtonsoft. Writing emits a string in the
 * serializer's culture, or the invariant culture when none is set. Reading accepts strings,
 * integers and floats. A null token or a blank string gives null for decimal? and 0 for decimal.
 * Floats outside decimal's range are clamped to decimal.MinValue or MaxValue instead of failing.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Serialization.Json
{
    public class DecimalCbJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return (typeof(decimal) == objectType ||
                    typeof(Nullable<decimal>) == objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            var isDecimal = objectType == typeof(decimal);
            var isNullableDecimal = objectType == typeof(decimal?);

            // A decimal? that holds a value boxes as decimal, so the first test covers both types;
            // any other existing value throws.
            if (existingValue != null && !(existingValue is decimal || existingValue is decimal?))
            {
                throw new JsonSerializationException(
                    string.Format(
                        "Converter cannot read JSON with the specified existing value. {0} is required.",
                        typeof(decimal), CultureInfo.InvariantCulture));
            }
            if (reader.TokenType == JsonToken.Null)
            {
                if (isNullableDecimal)
                    return null;
                return 0m;
            }

            // Strings are parsed with this culture. Under the invariant culture, " -1,234.50 "
            // parses to -1234.50 through the allowed whitespace, sign, thousands and decimal-point
            // styles.
            CultureInfo culture = serializer.Culture;

            var tokenType = reader.TokenType;
            var tokenValue = reader.Value;
            if (tokenType == JsonToken.String)
            {
                try
                {
                    var str = (string)reader.Value;

                    // A blank string is treated like a JSON null.
                    if (string.IsNullOrWhiteSpace(str))
                    {
                        if (isNullableDecimal)
                            return null;
                        return 0m;
                    }

                    // Exponents are not among the allowed styles, so "1e3" fails to parse and is
                    // rethrown below.
                    return decimal.Parse(str,
                        NumberStyles.AllowLeadingSign |
                        NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingWhite |
                        NumberStyles.AllowThousands | NumberStyles.AllowTrailingWhite,
                        culture);
                } catch (Exception ex) {
                    // Parse failures are wrapped with the offending text, and the original
                    // exception is kept as the inner exception.
                    throw new JsonSerializationException(
                        string.Format("Error parsing decimal string: {0}", reader.Value,
                            CultureInfo.InvariantCulture), ex);
                }
            }
            else if (tokenType == JsonToken.Integer || tokenType == JsonToken.Float)
            {
                try
                {
                    // Convert.ToDecimal throws an erro out of range for double.MinValue and MaxValue
                    if (tokenType == JsonToken.Float)
                    {
                        // The double is used only for the range test. For example, 1e30 exceeds
                        // decimal.MaxValue (about 7.9e28) and returns decimal.MaxValue.
                        var dbl = Convert.ToDouble(reader.Value);
                        if (dbl > (double)decimal.MaxValue)
                            return decimal.MaxValue;
                        if (dbl < (double)decimal.MinValue)
                            return decimal.MinValue;
                    }

                    // The original token value is converted here, so an integer or a float inside
                    // the range is not rounded through the range-test double.
                    return Convert.ToDecimal(reader.Value);
                } catch (Exception ex) {
                    throw new JsonSerializationException(
                        string.Format(
                            "Error converting numerical token to decimal. Type: {0}  Value: {1}", tokenType, tokenValue,
                            CultureInfo.InvariantCulture), ex);
                }
            }
            else
            {
                // Any other token, such as a boolean or the start of an object, throws.
                throw new JsonSerializationException(string.Format(
                    "Unexpected token or value when parsing version. Token: {0}, Value: {1}", tokenType, tokenValue,
                    CultureInfo.InvariantCulture));
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            CultureInfo culture = serializer.Culture ?? CultureInfo.InvariantCulture;
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            if (value is decimal)
            {
                // The decimal is written as a JSON string in its own scale, so 12.50m becomes
                // "12.50" under the invariant culture.
                var s = ((decimal)value).ToString(culture);
                writer.WriteValue(s);
                return;
            }
            if (value is decimal?)
            {
                var s = ((decimal?)value).Value.ToString(culture);
                writer.WriteValue(s);
                return;
            }

            // Values that are neither null nor decimal throw.
            throw new JsonSerializationException("Expected decimal object value");
        }
    }
}
