/*
 * Describes the seven columns of a patient data CSV report and how CsvHelper matches them to
 * headers. PdrCsvColumnLayout holds one row as strings, which DataReportViewModel fills by column
 * position. PdrCsvColumnLayoutMap ties each property to a localized header name and is registered
 * on the CsvReader before parsing.
 */
using LANBEREX.IDM.Mobile.Resources.Bundles;
using CsvHelper.Configuration;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class PdrCsvColumnLayout
    {
        public string Date { get; set; }
        public string Time { get; set; }
        public string BloodGlucoseMeasurement { get; set; }
        public string InsulinInjectionUnits { get; set; }
        public string InsulinInjectionName { get; set; }
        public string InsulinInjectionSite { get; set; }
        public string Activity { get; set; }
    }

    /// <summary>
    /// Header names come from AppResources, so the expected CSV headers follow the app's current
    /// resource language.
    /// </summary>
    public class PdrCsvColumnLayoutMap : ClassMap<PdrCsvColumnLayout>
    {
        public PdrCsvColumnLayoutMap()
        {
            Map(m => m.Date).Name(AppResources.PdrCsvColumnDate);
            Map(m => m.Time).Name(AppResources.PdrCsvColumnTime);
            Map(m => m.BloodGlucoseMeasurement).Name(AppResources.PdrCsvColumnBloodGlucoseMeasurement);
            Map(m => m.InsulinInjectionUnits).Name(AppResources.PdrCsvColumnInsulinInjectionUnits);
            Map(m => m.InsulinInjectionName).Name(AppResources.PdrCsvColumnInsulinInjectionName);
            Map(m => m.InsulinInjectionSite).Name(AppResources.PdrCsvColumnInsulinInjectionSite);
            Map(m => m.Activity).Name(AppResources.PdrCsvColumnActivity);
        }
    }
}
