/*
 * Holds message text together with its HealthPlatformMessageType classification.
 */
namespace LANBEREX.Docstore.Models
{
    public class HealthPlatformMessage
    {
        public string Message { get; set; }
        public HealthPlatformMessageType MessageType { get; set; }
    }
}
