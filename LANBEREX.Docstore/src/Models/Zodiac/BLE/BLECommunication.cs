/*
 * One logged Bluetooth LE exchange: its timestamp plus text fields for the log kind, the logged
 * data and the characteristic name.
 */
using System;

namespace LANBEREX.Docstore.Models.Zodiac.BLE
{
    public class BLECommunication
    {
        public DateTimeOffset TimeStamp { get; set; }

        public string LogType { get; set; }

        public string LogData { get; set; }

        public string CharacteristicName { get; set; }
    }
}
