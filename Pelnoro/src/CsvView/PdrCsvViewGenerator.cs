/*
 * Builds an in-memory CSV patient data report from the report data supplied by the attached
 * visualization view model. GenerateCsv fetches that data, flattens it into rows with
 * GenerateRecords, and writes them with CsvHelper using the registered column map and the current
 * culture. Rows are appended in three groups: blood glucose readings, insulin doses, then step
 * counts. Each group is sorted by its own timestamps, but the groups are not merged by time.
 */
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Model.Engagement;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel;
using CsvHelper;
using CsvHelper.Configuration;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using LANBEREX.Common.Mobile.Core.Exceptions;
using GalaSoft.MvvmLight.Ioc;
using System.Diagnostics;
using LANBEREX.Common.Mobile.Core;

namespace Pelnoro.CsvView
{
    public class PdrCsvViewGenerator : BaseBDViewModel
    {
        /// <summary>
        /// The parameterless constructor leaves this null, so it must be assigned before
        /// GenerateCsv, or the call ends in the catch and returns null.
        /// </summary>
        public DataVisualizationViewModel DataVisModel;
        public PdrCsvViewGenerator()
        {
            Init();
        }

        public PdrCsvViewGenerator(DataVisualizationViewModel dataVisModel)
        {
            DataVisModel = dataVisModel;
            Init();
        }

        public void Init()
        {

        }

        public async Task<MemoryStream> GenerateCsv()
        {
            //Create output memory stream and culture
            var stream = new MemoryStream();
            // This lookup sits outside the try, so a failure here reaches the caller instead of
            // being logged.
            var culture = IoCRegistry.Locate<ILocalize>(true, false).GetCurrentCultureInfo();


            try
            {
                var patientData = await DataVisModel.GeneratePatientReportData();
                // Disposing this writer would also close the returned MemoryStream, so it is only
                // flushed.
                var writer = new StreamWriter(stream);

                var csv = new CsvWriter(writer, culture);
                csv.Configuration.RegisterClassMap<PdrCsvColumnLayoutMap>();

                var records = GenerateRecords(patientData, culture);
                csv.WriteRecords(records);
                // Flushing moves the buffered CSV text into the stream, and the seek rewinds it so
                // the caller reads from the start; without both, the caller would see an empty or
                // partly written stream.
                writer.Flush();
                stream.Seek(0, SeekOrigin.Begin);
                stream.Flush();
            }
            catch (Exception e)
            {
                // Any failure is logged and uploaded, and the caller gets null instead of an
                // exception, so callers must check for null.
                Logging.LogExceptionAndUploadToRaygun("Error generating CSV Patient Data Report", e);
                stream = null;
            }
            return stream;
        }

        public List<PdrCsvColumnLayout> GenerateRecords(PatientReportData data, CultureInfo culture){
            var list = new List<PdrCsvColumnLayout>();
            // Glucose rows are written only when at least one history record holds a reading; each
            // row fills only Date, Time and the measurement.
            if (data.BGHistoryData.Count > 0 && data.BGHistoryData.Where(x => x.BloodGlucoseLoggingEntries.Any()).Any())
            {
                // Records are ordered by their own time, then each record's readings by theirs, so
                // rows run chronologically within this group.
                foreach (var entry in data.BGHistoryData.OrderBy(x => x.DateTime).ToList())
                {
                    foreach (var bgEntry in entry.BloodGlucoseLoggingEntries.OrderBy(x => x.DateTime).ToList())
                    {
                        var reading = bgEntry.Quantity;
                        list.Add(new PdrCsvColumnLayout() {
                            Date = BundleResourceManager.TranslateDate(bgEntry.DateTime),
                            Time = BundleResourceManager.TranslateTime24Hour(bgEntry.DateTime),
                            BloodGlucoseMeasurement = reading.ToString()
                        });
                    }
                }
            }
            // Each dose event becomes one row, ordered first by history record time and then by
            // event timestamp.
            if (data.InsulinHistoryData.Count > 0)
            {
                foreach (var entry in data.InsulinHistoryData.OrderBy(x => x.DateTime).ToList())
                {
                    foreach (var insulinEntry in entry.DoseEvents.OrderBy(x => x.TimeStamp).ToList())
                    {
                        var dosage = insulinEntry.Dosage.Value;
                        // When no medication matches the dose, med is null and the name column
                        // is left empty.
                        var med = data.MedicationsData?.FirstOrDefault(med => med.Id == insulinEntry.MedicationId);
                        //mapped to csvFIle
                        list.Add(new PdrCsvColumnLayout() 
                        {
                            Date = BundleResourceManager.TranslateDate(insulinEntry.TimeStamp.Value.DateTime),
                            Time = BundleResourceManager.TranslateTime24Hour(insulinEntry.TimeStamp.Value.DateTime),
                            InsulinInjectionName = med?.TranslateName(),
                            InsulinInjectionSite = BundleResourceManager.Translate("SiteRotation" + insulinEntry.Site),
                            InsulinInjectionUnits = dosage.ToString()
                        });
                    }
                }
            }
            // Step rows come from the same glucose history records, but this block only requires
            // records to exist, so steps are written even when no glucose readings are present.
            if (data.BGHistoryData.Count > 0)
            {
                foreach (var entry in data.BGHistoryData.OrderBy(x => x.DateTime).ToList())
                {
                    foreach (var stepEntry in entry.StepCountEntries.OrderBy(x => x.DateTime).ToList())
                    {

                        var stepCount = stepEntry.StepCount;
                        // A count of 5000 becomes "5000 " followed by the localized steps unit.
                        var stepText = stepCount.ToString() + " " + AppResources.StepsUnit;
                        list.Add(new PdrCsvColumnLayout()
                        {
                            Date = BundleResourceManager.TranslateDate(stepEntry.DateTime),
                            Time = BundleResourceManager.TranslateTime24Hour(stepEntry.DateTime),
                            Activity = stepText
                        }
                        );
                    }
                }
            }
            // Rows stay grouped by kind (glucose, then insulin, then steps) rather than
            // interleaved by time.
            return list;
        }
    }
}
