/*
 * Reuses the basal-write report handling under its own type, so the repository's same-type check
 * lets it be registered beside a WriteBasalCallBackReportBuilder for one consumer.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    public class DeactivateBasalCallBackReportBuilder : WriteBasalCallBackReportBuilder
    {
        public DeactivateBasalCallBackReportBuilder(IInsulinServiceUtil serviceUtil, IddConfiguration config) : base(serviceUtil, config)
        {
            Console.WriteLine($"{this}: DeactivateBasalCallBackReportBuilder");
        }
    }
}
