/*
 * Groups health-platform readings by data type, with an error flag and a display message; Data
 * starts as an empty dictionary rather than null.
 */
using LANBEREX.Docstore.Models;
using System.Collections.Generic;

namespace LANBEREX.IDM.Mobile.Services.ThirdParties.HealthKit
{
    public class HealthKitDataModel
    {
        public Dictionary<HealthPlatformDataType, List<HealthPlatformDataModel>> Data { get; set; } = new Dictionary<HealthPlatformDataType, List<HealthPlatformDataModel>>();
        public bool IsError { get; set; }
        public string DisplayMessage { get; set; }
    }
}
