/*
 * Blacklist of device addresses; registering one returns an address list.
 */
using System.Collections.Generic;

namespace LANBEREX.BLE.Mobile.Core.Interfaces
{
    public interface IBleDeviceDoorMan
    {
        IList<string> RegisterDeviceToBlackList(string address);

        bool IsRegistedToBlacklist(string address);
    }
}
