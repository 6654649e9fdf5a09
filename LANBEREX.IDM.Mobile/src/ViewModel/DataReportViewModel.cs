/*
 * Shows a single patient data report as PDF or CSV and lets the user save, unsave or share it.
 * Navigation supplies either freshly generated NewReportData, which is copied into the FileStream
 * field, or an existing PatientDataReport decoded from base64. The report type picks
 * DisplayCSVReport or DisplayPDFReport, and each writes the bytes to internal storage, sets Url
 * and FILE_NAME, and flips IsPDF and IsCSV. Saving creates a repository document plus an
 * attachment, while unsaving only marks IsSaved false. OnPageDisappearing then deletes an unsaved
 * report and notifies the list page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Model;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using CsvHelper;
using CsvHelper.Configuration;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class DataReportViewModel : BaseBDViewModel
    {
        private readonly IShareService shareService;
        /// <summary>
        /// Set while a save or delete helper runs and cleared in their finally blocks; only
        /// SaveToggled checks it before starting.
        /// </summary>
        protected bool IsSavingOrDeleting = false;

        /// <summary>
        /// Working copy of the report bytes shared by display, share and save; each reader rewinds
        /// it to position 0 before copying.
        /// </summary>
        public MemoryStream FileStream;
        private Stream fileStream;

        public string Url { get; set; }
        /// <summary>
        /// Non-null means a repository document exists for this report, and SaveReportHelper treats
        /// that as already saved.
        /// </summary>
        public PatientDataReport Report;
        public bool IsSaved { get; set; }
        public bool IsPDF { get; set; }
        public bool IsCSV { get; set; }
        /// <summary>
        /// Set for generated reports; DeleteReportHelper rebuilds it from Report so a later save
        /// has a type and display name.
        /// </summary>
        public NewReportData Metadata;
        private DataTable _csvData;

        /// <summary>
        /// Changed to Report.pdf or Report.csv by the display methods; sharing and saving use
        /// whichever name the last display set.
        /// </summary>
        private string FILE_NAME = "Report.pdf";



        public ExclusiveRelayCommand<MemoryStream> DisplayPDFReportCommand
        {
            get;
            private set;
        }

        public ExclusiveRelayCommand ShareReportCommand
        {
            get;
            private set;
        }

        public ExclusiveRelayCommand SaveReportCommand
        {
            get;
            private set;
        }

        public ExclusiveRelayCommand DeleteReportCommand
        {
            get;
            private set;
        }

        public ExclusiveRelayCommand SaveToggledCommand
        {
            get;
            private set;
        }

        public DataTable CsvData
        {
            get
            {
                return _csvData;
            }
            set
            {
                _csvData = value;
                RaisePropertyChanged(nameof(CsvData));
            }
        }

        /// <summary>
        /// Every command is created here. IsSaved starts false, so a page shown without a usable
        /// parameter counts as unsaved when it disappears.
        /// </summary>
        public DataReportViewModel(IShareService shareService)
        {
            this.shareService = shareService;
            DisplayPDFReportCommand = new ExclusiveRelayCommand<MemoryStream>(DisplayPDFReport);
            ShareReportCommand = new ExclusiveRelayCommand(ShareReport);
            SaveReportCommand = new ExclusiveRelayCommand(SaveReport);
            DeleteReportCommand = new ExclusiveRelayCommand(DeleteReport);
            this.SaveToggledCommand = new ExclusiveRelayCommand(this.SaveToggled);

            IsSaved = false;
        }

        /// <summary>
        /// DisplayPDFReport assigns the rewound FileStream here, and the setter raises change
        /// notification so the view can bind to it.
        /// </summary>
        public Stream FileDocumentStream
        {
            get { return fileStream; }
            set
            {
                fileStream = value;
                RaisePropertyChanged(nameof(FileDocumentStream));
            }
        }

        /// <summary>
        /// Resets the saved state first so a reused instance does not keep the previous report. Any
        /// exception, such as invalid base64 or a null stream, is logged and leaves the page partly
        /// initialized.
        /// </summary>
        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);

            try
            {
                IsSaved = false;
                Report = null;
                Metadata = null;

                if (parameters is NewReportData data)
                {
                    Metadata = data;

                    // There might be a race condition where generator disposes the stream before we are done reading it
                    FileStream = new MemoryStream();
                    // Rewinds the generator's stream before copying, since it may still sit at the
                    // end after writing.
                    data.Stream.Position = 0;
                    data.Stream.CopyTo(FileStream);
                    FileStream.Position = 0;

                    IsSaved = false;
                    RaisePropertyChanged(nameof(IsSaved));

                    if (Metadata.ReportType == PatientDataReport.PatientDataReportType.PersonalDataReportCsv)
                    {
                        DisplayCSVReport(FileStream);
                    }
                    else
                    {
                        // Only the PDF branch sets FileDocumentStream here; the CSV branch leaves
                        // it at its previous value.
                        FileDocumentStream = FileStream;
                        DisplayPDFReport(FileStream);
                    }

                    // The source stream is disposed once copied, and later work uses only
                    // FileStream.
                    data.Stream.Dispose();
                }
                else if (parameters is PatientDataReport report)
                {
                    Report = report;
                    // Stored reports carry their bytes as base64, so a malformed value throws here
                    // and is caught below.
                    var content = Convert.FromBase64String(Report.Base64EncodedData);

                    FileStream = new MemoryStream(content);
                    FileStream.Position = 0;

                    if (Report.ReportType == PatientDataReport.PatientDataReportType.PersonalDataReportCsv)
                    {
                        DisplayCSVReport(FileStream);
                    }
                    else
                    {
                        DisplayPDFReport(FileStream);
                    }

                    // If report is not null, then this is already marked as saved
                    IsSaved = true;
                    RaisePropertyChanged(nameof(IsSaved));
                }
            }
            catch (Exception e)
            {
                Logging.Error("Error initializing report \n", e);
            }
        }

        /// <summary>
        /// Re-raises Url so the view reloads the file, hides the connectivity message and removes
        /// the PdrPopupViewModel page from the navigation stack.
        /// </summary>
        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            this.RaisePropertyChanged(nameof(this.Url));
            this.ShowConnectivityMessage = false;
            navigationService.RemovePage<LANBEREX.IDM.Mobile.ViewModel.Data.PdrPopupViewModel>();
        }

        /// <summary>
        /// Copies FileStream into a temporary buffer, writes it to internal storage as Report.pdf
        /// and URL-encodes the returned uri into Url. It then switches IsPDF on and IsCSV off.
        /// Failures are logged, not rethrown.
        /// </summary>
        public void DisplayPDFReport(MemoryStream stream)
        {
            try
            {
                // The temporary copy is disposed at the end of the block; FileStream is rewound
                // afterward so the next reader starts at the beginning.
                using (MemoryStream temp = new MemoryStream())
                {
                    FileStream.Position = 0;
                    FileStream.CopyTo(temp);   //now tempStream writing into nms
                    temp.Position = 0;   //again set to 0 else you will get an empty stream when reading from temp 

                    FILE_NAME = "Report.pdf";

                    var uri = InternalStorageService.DownloadPdfFile(temp.ToArray(), FILE_NAME);

                    var path = UrlUtils.UrlEncode(uri);
                    this.Url = path;

                    FileStream.Position = 0;
                    this.FileDocumentStream = FileStream;
                    this.RaisePropertyChanged(nameof(this.Url));
                    IsPDF = true;
                    this.RaisePropertyChanged(nameof(this.IsPDF));
                    IsCSV = false;
                    this.RaisePropertyChanged(nameof(this.IsCSV));
                }
            }
            catch (Exception e)
            {
                Logging.Error("Error displaying report", e);
            }
        }


        /// <summary>
        /// Parses the CSV with the current app culture and the localized header map into CsvData.
        /// It then copies each row into DataReport by column position 0 to 6, not by header name. A
        /// file with fewer than seven columns throws when ItemArray is indexed, and the catch logs
        /// and uploads the error before Url and the format flags change.
        /// </summary>
        public void DisplayCSVReport(MemoryStream stream)
        {
            try
            {
                using (MemoryStream temp = new MemoryStream())
                {
                    FileStream.Position = 0;
                    FileStream.CopyTo(temp);   //now tempStream writing into nms
                    temp.Position = 0;   //again set to 0 else you will get an empty stream when reading from temp 

                    CultureInfo culture = IoCRegistry.Locate<ILocalize>().GetCurrentCultureInfo();

                    using (CsvReader csvReader = new CsvReader(new StreamReader(temp), culture))
                    {
                        csvReader.Configuration.RegisterClassMap<PdrCsvColumnLayoutMap>();

                        using (var dr = new CsvDataReader(csvReader))
                        {
                            CsvData = new DataTable();
                            CsvData.Load(dr);
                        }
                    }

                    // A fresh collection replaces the old one, and PropertyChanged is raised by
                    // hand because the DataReport auto-property raises nothing.
                    DataReport = new ObservableCollection<PdrCsvColumnLayout>();
                    for (int i = 0; i < CsvData.Rows.Count; i++)
                    {
                        DataReport.Add(new PdrCsvColumnLayout()
                        {
                            Date = CsvData.Rows[i].ItemArray[0]?.ToString(),
                            Time = CsvData.Rows[i].ItemArray[1]?.ToString(),
                            BloodGlucoseMeasurement = CsvData.Rows[i].ItemArray[2]?.ToString(),
                            InsulinInjectionUnits = CsvData.Rows[i].ItemArray[3]?.ToString(),
                            InsulinInjectionName = CsvData.Rows[i].ItemArray[4]?.ToString(),
                            InsulinInjectionSite = CsvData.Rows[i].ItemArray[5]?.ToString(),
                            Activity = CsvData.Rows[i].ItemArray[6]?.ToString()
                        });
                    }
                    this.RaisePropertyChanged(nameof(DataReport));

                    // The CSV bytes go through the same storage call as PDFs, only under the .csv
                    // file name.
                    FILE_NAME = "Report.csv";

                    var uri = InternalStorageService.DownloadPdfFile(temp.ToArray(), FILE_NAME);

                    var path = UrlUtils.UrlEncode(uri);
                    this.Url = path;
                    FileStream.Position = 0;
                    this.RaisePropertyChanged(nameof(this.Url));
                    IsPDF = false;
                    this.RaisePropertyChanged(nameof(this.IsPDF));
                    IsCSV = true;
                    this.RaisePropertyChanged(nameof(this.IsCSV));
                }
            }
            catch (Exception e)
            {
                Logging.LogExceptionAndUploadToRaygun("Error reading generated CSV Patient Data Report", e);
            }
        }

        public ObservableCollection<PdrCsvColumnLayout> DataReport { get; set; }

        /// <summary>
        /// Writes the current bytes to storage under FILE_NAME and hands that uri to the share
        /// service without awaiting it. Share errors are logged by the continuation rather than
        /// reaching this catch.
        /// </summary>
        public void ShareReport()
        {
            try
            {
                using (MemoryStream temp = new MemoryStream())
                {
                    FileStream.Position = 0;
                    FileStream.CopyTo(temp);   //now tempStream writing into nms
                    temp.Position = 0;   //again set to 0 else you will get an empty stream when reading from temp 

                    var pdfUrl = InternalStorageService.DownloadPdfFile(temp.ToArray(), FILE_NAME);
                    shareService.Share(FILE_NAME, pdfUrl)
                        .ContinueWithExceptionLogging("Error sharing pdf");
                }

                var eventName = "My Data - Share Report";
                // Generated reports carry their type in Metadata and stored ones in Report;
                // whichever is set decides whether the CSV event name is used.
                if ((Metadata?.ReportType ?? Report?.ReportType) == PatientDataReport.PatientDataReportType.PersonalDataReportCsv)
                {
                    eventName = "My Data - Share Report - CSV";
                }

                analyticsService.TrackEventInBackground(eventName, new Dictionary<string, string>());

            }
            catch (Exception e)
            {
                Logging.Error("Error sharing report", e);
            }
        }

        /// <summary>
        /// Returns at once while another save or delete is in flight. IsSaved picks the direction:
        /// a saved report is unsaved and an unsaved one is saved. The helper runs without being
        /// awaited and clears IsSavingOrDeleting when done.
        /// </summary>
        protected void SaveToggled()
        {
            if (this.IsSavingOrDeleting)
            {
                return;
            }

            this.IsSavingOrDeleting = true;

            if (this.IsSaved)
            {
                this.DeleteReportHelper().ContinueWithExceptionLogging("Exception occured deleting report in couchbase");
            }
            else
            {
                this.SaveReportHelper().ContinueWithExceptionLogging("Exception occured saving report to couchbase");
            }
        }

        /// <summary>
        /// Unlike SaveToggled, this sets the busy flag without first checking it.
        /// </summary>
        protected void SaveReport()
        {
            this.IsSavingOrDeleting = true;
            this.SaveReportHelper().ContinueWithExceptionLogging("Exception occured saving report to couchbase");
        }

        protected void DeleteReport()
        {
            this.IsSavingOrDeleting = true;
            this.DeleteReportHelper().ContinueWithExceptionLogging("Exception occured deleting report in couchbase");
        }

        /// <summary>
        /// Removes nothing from the repository: it rebuilds Metadata from Report and marks IsSaved
        /// false, and OnPageDisappearing then deletes the document. Report stays set, so saving
        /// again before leaving finds it non-null and only marks the report saved. A null Report
        /// throws here and is logged.
        /// </summary>
        protected async Task DeleteReportHelper()
        {
            try
            {
                this.Metadata = new NewReportData()
                {
                    ReportType = this.Report.ReportType.GetValueOrDefault(),
                    DisplayName = this.Report.DisplayName,
                };

                this.IsSaved = false;
                this.RaisePropertyChanged(nameof(this.IsSaved));
            }
            catch (Exception ex)
            {
                Logging.Error($"Error deleting report {this.Report?.Id}", ex);
            }
            finally
            {
                this.IsSavingOrDeleting = false;
            }
        }

        protected async Task SaveReportHelper()
        {
            try
            {
                using (MemoryStream temp = new MemoryStream())
                {
                    FileStream.Position = 0;
                    FileStream.CopyTo(temp);
                    temp.Position = 0;

                    // A non-null Report means the document already exists, for example after an
                    // unsave, so only the flag is restored; the finally block still clears
                    // IsSavingOrDeleting.
                    if (this.Report != null)
                    {
                        this.IsSaved = true;
                        this.RaisePropertyChanged(nameof(this.IsSaved));
                        // We are already saved
                        return;
                    }

                    var loggedInUser = await UserProfileService.GetUserDoc();

                    FileStream.Position = 0;
                    var blobBuffer = FileStream.ToArray();

                    CultureInfo culture = IoCRegistry.Locate<ILocalize>().GetCurrentCultureInfo();

                    // The new document records the user, display name, current FILE_NAME, current
                    // time, report type and the culture's IETF language tag.
                    this.Report = new PatientDataReport(
                        loggedInUser,
                        this.Metadata.DisplayName,
                        FILE_NAME,
                        TimeProvider.CurrentDateTime,
                        this.Metadata.ReportType,
                        culture.IetfLanguageTag);

                    // The attachment is written only after the document itself saved; either
                    // failure is logged and leaves the report unsaved so it can be saved again.
                    if (this.RepoService.Save(this.Report))
                    {
                        var success = await this.Report.SaveDocstoreAttachment(temp, this.RepoService);
                        if (!success)
                        {
                            Logger.Warn("Encountered error saving attachment");
                            // Removes the document just written so no report remains without its
                            // attachment.
                            this.RepoService.Delete(this.Report, loggedInUser.Id);
                            this.Report = null;
                            return;
                        }
                    }
                    else
                    {
                        Logger.Warn("Encountered error generating document");
                        this.Report = null;
                        return;
                    }
                }

                // If report is not null, then this is already marked as saved
                this.IsSaved = true;
                this.RaisePropertyChanged(nameof(this.IsSaved));

                var eventName = "My Data - Save Report";
                // Metadata holds the type here because the new document was built from it.
                if (Metadata.ReportType == PatientDataReport.PatientDataReportType.PersonalDataReportCsv)
                {
                    eventName = "My Data - Save Report - CSV";
                }

                analyticsService.TrackEventInBackground(eventName, new Dictionary<string, string>
                {
                    { "Saved", "true" },
                });
            }
            catch (Exception e)
            {
                Logging.Error("Error saving report", e);
            }
            finally
            {
                IsSavingOrDeleting = false;
            }
        }

        /// <summary>
        /// If the report is not saved, any repository document for it is deleted and Report is
        /// cleared. True is then sent on the message queue for the list page's RefreshContentList,
        /// and an unsaved analytics event is recorded. A saved report sends no message.
        /// </summary>
        public async override void OnPageDisappearing()
        {
            base.OnPageDisappearing();

            // Delete report if not saved
            if (!this.IsSaved)
            {
                // The user document is used only to supply the id for the delete.
                var loggedInUser = this.UserProfileService.GetUserDocUnsafe();
                if (this.Report != null)
                {
                    this.RepoService.Delete(this.Report, loggedInUser.Id);
                }

                this.Report = null;

                this.messageQueue.Send(!this.IsSaved);
                this.analyticsService.TrackEventInBackground("My Data - Save Report", new Dictionary<string, string>
                {
                    { "Saved", "false" },
                });
            }
        }
    }
}
