/*
 * An empty class with no members, not derived from EventArgs.
 */
namespace LANBEREX.BLE.Mobile.Core.Services
{
    public class IDDCommandDataEventArgs
    {
    }
}
