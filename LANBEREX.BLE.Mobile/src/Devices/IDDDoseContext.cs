/*
 * Serializable type whose only member is a parameterless constructor.
 */
namespace LANBEREX.BLE.Mobile.Devices
{
    using System;

    [Serializable]
    public class IDDDoseContext
    {
        public IDDDoseContext()
        {
        }
    }
}
