/*
 * Template status event data held as raw bytes; unlike the other event args it derives directly
 * from EventArgs, so it carries no controller action.
 */
using System;
namespace LANBEREX.BLE.Mobile.Devices
{
    public class IDDTemplateStatusEventArgs : EventArgs
    {
        public byte Type { get; set; }
        public byte StartTemplateNumber { get; set; }
        public byte NumberOfTemplates { get; set; }
        public byte MaxSupportedTimeBlocks { get; set; }
        public byte[] Flags { get; set; }
    }
}
