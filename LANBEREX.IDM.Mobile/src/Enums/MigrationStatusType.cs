/*
 * Migration states: default, ongoing, or waiting until Wi-Fi is available.
 */
namespace LANBEREX.IDM.Mobile.Enums
{
    public enum MigrationStatusType
    {
        Default,
        OnGoing,
        WifiNeeded
    }
}
