/*
 * Stored document that groups Bluetooth LE communication entries, tagged with a timestamp and two
 * serial numbers. Its Id is built from the prefix, the user id and a fresh GUID.
 */
using System;
using System.Collections.Generic;

namespace LANBEREX.Docstore.Models.Zodiac.BLE
{
    public class BLELog : DocBaseModel
    {
        public const string IdPrefix = "ble";

        public BLELog() : base()
        {
            
        }

        public BLELog(string userId) : base()
        {
            this.Id = CreateId(userId);
        }

        public static string CreateId(string userId)
        {
            // Null and empty strings both throw ArgumentNullException, whereas
            // BolusPreset.CreateId rejects only null.
            if (String.IsNullOrEmpty(userId))
            {
                throw new ArgumentNullException("userId");
            }

            // The doubled separator leaves an empty segment after the prefix, and the new GUID
            // makes each call return a different Id for the same user.
            return $"{IdPrefix}{IdSeparator}{IdSeparator}{userId}{IdSeparator}{Guid.NewGuid().ToString()}";
        }

        public DateTimeOffset TimeStamp { get; set; }
        public string WcSerialNumber { get; set; }
        public string IddSerialNumber { get; set; }
        public List<BLECommunication> BLECommunications { get; set; }

    }
}
