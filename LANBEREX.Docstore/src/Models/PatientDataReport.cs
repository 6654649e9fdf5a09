/*
 * Describes a generated patient report held as a blob attachment. It adds a display name, a
 * timestamp and a report type to the base holder. The timestamp is mirrored into both the resource
 * date and the attachment creation time, and the report type lives in a string extension.
 */
using Hl7.Fhir.Model;
using Newtonsoft.Json;
using System;
using System.Security.Cryptography;
using LANBEREX.Docstore.Internal;
using LANBEREX.Docstore.Fhir;

namespace LANBEREX.Docstore.Models
{
    public class PatientDataReport : BlobHolder, IEvent
    {
        // Extensions -----------------------------------------------------------
        protected const string UriPatientDataReportType = "http://www.bd.com/fhir/BlobHolder/#PatientDataReportType";

        public enum PatientDataReportType
        {
            Default             = 0,
            PersonalDataReport  = 1,
            PersonalDataReportPdf = 2,
            PersonalDataReportCsv = 3
        }

        #region Public Constructors
        
        public PatientDataReport() { }

        public PatientDataReport(IdmUser user, string displayName, string filename, DateTimeOffset timestamp, PatientDataReportType reportType, string language, int? dataSize = null, byte[] hash = null) :
            base(user, filename, "application/pdf", language, dataSize, hash)
        {
            DisplayName = displayName;
            TimeStamp = timestamp;
            ReportType = reportType;
        }

        #endregion // Public Constructor

        #region Public Properties
        [JsonIgnore]
        public DateTimeOffset? TimeStamp
        {
            get => FhirResource.Date;
            set
            {
                if (value == null)
                {
                    // Null clears both copies so that they cannot disagree.
                    AttachmentMetaData.CreationElement = null;
                    FhirResource.Date = null;
                    return;
                }
                // Both fields get the same trimmed value, so TimeStamp can read back without the
                // part TrimMilliseconds removed.
                var timestamp = DsUtilities.TrimMilliseconds(value.Value);
                AttachmentMetaData.CreationElement = new FhirDateTime(timestamp);
                FhirResource.Date = timestamp;
            }
        }

        [JsonProperty(PropertyName = "timestamppath")]
        public string TimeStampPath
        {
            get
            {
                // Tells readers of the stored JSON where the timestamp lives, matching the Date
                // field the TimeStamp setter writes. Any incoming value is discarded.
                return ("fhirobject.date");
            }
            set
            {
                // Just needed for proper interface implementation
            }
        }

        [JsonIgnore]
        public string SourceDeviceDocId => null;

        /// <summary>
        /// Both source-device members return null, so a report never names a source device.
        /// </summary>
        [JsonProperty(PropertyName = "sourcedevicerefpath")]
        public string SourceDeviceReferencePath => null;

        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }

        [JsonIgnore]
        public PatientDataReportType? ReportType
        {
            get
            {
                var result = FhirResource.GetStringExtension(UriPatientDataReportType);
                if (result != null && Enum.TryParse(result, out PatientDataReportType val))
                {
                    return val;
                }
                return null;
            }
            set
            {
                // Stores the enum name, for example PersonalDataReportCsv rather than 3, and null
                // passes null to the helper. On read, Enum.TryParse accepts both names and numeric
                // strings, and anything else yields null.
                FhirResource.SetStringExtension(UriPatientDataReportType, value?.ToString());
            }
        }
        #endregion // Public Properties
    }
}
