using System;
using System.Globalization;
using LANBEREX.Docstore.Models;
using Xamarin.Forms;

namespace Pelnoro.Pages.ValueConverters
{
    /// <summary>
    /// The file icon of a stored report: CSV reports get the CSV icon, every other type the PDF
    /// one.
    /// </summary>
    public class ReportTypeImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is PatientDataReport.PatientDataReportType reportType && reportType == PatientDataReport.PatientDataReportType.PersonalDataReportCsv
                ? "csv_icon.svg"
                : "pdf_icon.svg";

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
