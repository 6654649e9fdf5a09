/*
 * Health platform data kinds, and the connection and sync outcomes reported as messages; both
 * enums are numbered implicitly from 0.
 */
namespace LANBEREX.Docstore.Models
{
    public enum HealthPlatformDataType
    {
        BG,
        Steps
    };

    public enum HealthPlatformMessageType
    {
        Connected,
        SyncSuccess, 
        SyncFailure,
        Disconnected,
        NotConnected
    }
}
