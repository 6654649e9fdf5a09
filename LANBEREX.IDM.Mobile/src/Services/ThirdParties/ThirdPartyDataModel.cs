/*
 * One third-party reading: its quantity, data type and offset-aware timestamp, as compared and
 * logged by SaveReadings.
 */
using LANBEREX.Docstore.Models;
using System;

namespace LANBEREX.IDM.Mobile.Services.ThirdParties
{
    public class ThirdPartyDataModel
    {
        public BDQuantity Reading { get; set; }
        public ThirdPartyDataType Type { get; set; }
        public DateTimeOffset TimeStamp { get; set; }
    }
}
