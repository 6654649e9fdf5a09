/*
 * Converts one characteristic-changed callback into a single request report.
 */
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders
{
    public interface IIddUpdateReportBuilder
    {
        IIddRequestReport BuildReportFromCallback(CharacteristicChangedCallback callback);
    }
}
