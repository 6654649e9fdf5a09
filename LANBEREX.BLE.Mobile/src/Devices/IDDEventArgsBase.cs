/*
 * Base event data; each IDD event carries the controller action that names its command and state.
 */
using System;
namespace LANBEREX.BLE.Mobile.Devices
{
    public class IDDEventArgsBase: EventArgs
    {
        public IIDDControllerAction Action { get; set; }
    }
}
