/*
 * JSON property names that IEvent applies to its timestamp path and its source device reference
 * path.
 */
namespace LANBEREX.Docstore.Models
{
    public static class EventQueryConstants
    {
        public const string TimeStampJsonPropertyName = "timestamppath";
        public const string SourceDeviceReferenceJsonPropertyName = "sourcedevicerefpath";
    }
}
