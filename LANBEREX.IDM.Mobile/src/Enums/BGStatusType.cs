/*
 * Background status values: default, migration in progress, or migration awaiting Wi-Fi.
 */
namespace LANBEREX.IDM.Mobile.Enums
{
    public enum BGStatusType
    {
        Default,
        MigrationOnGoing,
        MigrationWifiNeeded
    }
}
