/*
 * Carries a freshly generated report's bytes, type and display name to DataReportViewModel as its
 * navigation parameter.
 */
using System.IO;
using LANBEREX.Docstore.Models;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class NewReportData
    {
        public MemoryStream Stream;
        public PatientDataReport.PatientDataReportType ReportType;
        public string DisplayName;
    }
}
