/*
 * Contract for keeping report builders per consumer type: register and deregister them, and run a
 * consumer's builders over one characteristic callback to collect their reports.
 */
using System;
using System.Collections.Generic;
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    public interface IIddUpdateReportBuilderRepository
    {
        List<IIddRequestReport> BuildReportFromCallback(CharacteristicChangedCallback callback, Type consumer);
        void RegisterBuilder(Type consumer, IIddUpdateReportBuilder builder);
        bool DeregisterBuilder(Type consumer);
    }
}
