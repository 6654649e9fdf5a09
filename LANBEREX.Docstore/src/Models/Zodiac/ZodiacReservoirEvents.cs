/*
 * Stored document of IDD reservoir updates for one device. The device-id constructor sets both the
 * Id and DeviceID.
 */
using Hl7.Fhir.Model;
using System;
using System.Collections.Generic;

namespace LANBEREX.Docstore.Models.Zodiac
{
    public class ZodiacReservoirEvents : DocBaseModel
    {
        public const string IdPrefix = "zre";

        public string DeviceID { get; set; }

        public List<IDDReservoirUpdate> ReservoirUpdates { get; set; }

        public static string CreateId(string deviceId)
        {
            // A null or empty device id throws ArgumentNullException, so the device constructor
            // fails before DeviceID is set.
            if (String.IsNullOrEmpty(deviceId))
            {
                throw new ArgumentNullException("deviceId");
            }

            return $"{IdPrefix}{IdSeparator}{IdSeparator}{deviceId}{IdSeparator}{Guid.NewGuid().ToString()}";
        }

        /// <summary>
        /// Leaves Id, DeviceID and ReservoirUpdates unset.
        /// </summary>
        public ZodiacReservoirEvents() : base()
        {
        }

        public ZodiacReservoirEvents(string deviceId) : base()
        {
            this.Id = CreateId(deviceId);
            DeviceID = deviceId;
        }
    }
}
