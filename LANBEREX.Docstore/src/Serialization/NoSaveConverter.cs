using System;
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Serialization
{
    /// <summary>
    /// This converter is a convenient hack to override the serializer with this one always. Since CanWrite is set to False this will never do anything.
    /// In addition, this is useful because on the receiving end of a JSON translation if you decorate a class property with JsonConverter(typeof(NoSaveConverter)) that
    /// property will be ignored when writing it back out.
    /// </summary>
    public class NoSaveConverter : JsonConverter
    {
        #region Public Constructors

        public NoSaveConverter()
        {
        }

        #endregion // Public Constructor

        #region Public Methods

        public override bool CanConvert(Type objectType)
        {
            return (false);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Since nothing should ever call this, we can ignore the value. If CanWrite was false then JSON.NET stopped calling
            // this method long ago.
        }

        #endregion // Public Methods

        #region Public Properties

        /// <summary>
        /// With both CanRead and CanWrite false, the serializer falls back to its default handling
        /// for the member.
        /// </summary>
        public override bool CanRead => false;

        public override bool CanWrite => false;

        #endregion

        #region Public Static Properties
        /// <summary>
        /// Shared instance; the converter holds no state, so one can serve every use.
        /// </summary>
        public static NoSaveConverter NoSaveInstance = new NoSaveConverter();

        #endregion

        #region Public Override Methods

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return null;
        }

        #endregion
    }
}
