/*
 * Maps consumer types to report builders, so one characteristic callback can be turned into a list
 * of reports for a given consumer.
 */
using System;
using System.Collections.Generic;
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    public interface IIddUpdateReportBuilderRepository
    {
        void RegisterBuilder(Type consumer, IIddUpdateReportBuilder builder);
        List<IIddRequestReport> BuildReportFromCallback(CharacteristicChangedCallback callback, Type consumer);
        bool DeregisterBuilder(Type consumer);
    }
}
