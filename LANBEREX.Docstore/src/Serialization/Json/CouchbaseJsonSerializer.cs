/*
 * Presets a Newtonsoft serializer for stored documents. Decimals go through
 * DecimalCbJsonConverter, and dates are written in ISO form and read as DateTimeOffset with their
 * kind kept. The invariant culture is used throughout.
 */
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LANBEREX.Docstore.Serialization.Json
{
    /// <summary>
    /// A custom Json serializer that overrides newtonsoft's default serializer settings with the Couchbase friendly settings
    /// </summary>
    public class CouchbaseJsonSerializer : JsonSerializer
    {
        private JsonConverterCollection _converters;

        /// <summary>
        /// Returns the collection that was built in the constructor.
        /// </summary>
        public override JsonConverterCollection Converters
        {
            get
            {
                return _converters;
            }
        }

        public CouchbaseJsonSerializer()
        {
            // Starts from the base collection and falls back to a new one.
            _converters = base.Converters ?? new JsonConverterCollection();

            _converters.Add(new DecimalCbJsonConverter());
            _converters.Add(new IsoDateTimeConverter());

            // Date strings in the JSON are read as DateTimeOffset, so their offset is kept.
            DateParseHandling = DateParseHandling.DateTimeOffset;
            DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind;
            DateFormatHandling = DateFormatHandling.IsoDateFormat;

            Culture = CultureInfo.InvariantCulture;
        }
    }
}
