/*
 * Drives a popup page that produces a patient data report in the format chosen on the view model,
 * PDF or CSV. Pressing the generate button runs the matching generator asynchronously, and a
 * continuation either hands the resulting stream to a view model command or logs an error or
 * warning. The spinner follows the view model's IsReady flag, which the PDF path clears while it
 * works and each completion handler sets again. While the pdrBusy field is set, further presses
 * are ignored; both completion handlers clear it.
 */
using System;
using LANBEREX.IDM.Mobile.ViewModel.Data;
using LANBEREX.IDM.Mobile.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.IO;
using System.Threading.Tasks;
using Pelnoro.CsvView;
using Pelnoro.PdfView;
using Pelnoro.Components;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdrFormat : BDFullPagePopup<PdrFormatViewModel>
    {

        /// <summary>
        /// Set only by the PDF path before its generator starts, and cleared when a generation
        /// finishes or fails to start; while set, GeneratePdr returns at once.
        /// </summary>
        bool pdrBusy;

        public PdrFormat() : base(38, (Color)Application.Current.Resources["PgBackgroundColor"], isCloseable: true, addSafeAreaPadding: true, isCircleCloseImage: false)
        {
            InitializeComponent();
            // System padding is applied only when running on Android.
            HasSystemPadding = Device.RuntimePlatform == "Android";
            GenerateButton.Clicked += GeneratePdr;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Each appearance starts with IsValid and CanGenerate false, and the spinner shows
            // unless the view model already reports ready.
            ViewModel.IsValid = false;
            if (!ViewModel.IsReady)
            {
                ShowSpinner();
            }
            ViewModel.CanGenerate = false;
        }

        protected override void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);

            // Only IsReady changes matter here: the spinner is shown while it is false and hidden
            // when it becomes true.
            if (e.PropertyName == "IsReady")
            {
                if (ViewModel.IsReady)
                {
                    HideSpinner();
                }
                else
                {
                    ShowSpinner();
                }
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Detaches the handler attached in the constructor.
            GenerateButton.Clicked -= GeneratePdr;
        }

        private void GeneratePdr(object sender, EventArgs args)
        {

            if (pdrBusy)
            {
                return;
            }

            // Format matching is an exact, case-sensitive comparison, so only the values PDF and
            // CSV start a report.
            if (ViewModel.SelectedFormat.Equals("PDF"))
            {
                ViewModel.IsReady = false;
                pdrBusy = true;
                // The catch only sees exceptions thrown while creating the generator or starting
                // the task; failures inside the task arrive in the continuation as arg.Exception.
                try
                {
                    PdrPdfViewGenerator pdrPdfViewGeneratorViewGenerator = new PdrPdfViewGenerator(ViewModel, MainContainer);

                    pdrPdfViewGeneratorViewGenerator.GeneratePdf()
                                               .ContinueWith(OnReportComplete);
                }
                catch (Exception e)
                {
                    ViewModel.LogError("Error generating PDF PDR", e);
                    pdrBusy = false;
                }
            }

            if (ViewModel.SelectedFormat.Equals("CSV"))
            {
                try
                {
                    PdrCsvViewGenerator pdrCsvViewGenerator = new PdrCsvViewGenerator(ViewModel);

                    pdrCsvViewGenerator.GenerateCsv()
                                       .ContinueWith(OnCSVReportComplete);
                }
                catch (Exception e)
                {
                    ViewModel.LogError("Error generating CSV PDR", e);
                    pdrBusy = false;
                }
            }
        }

        private void OnReportComplete(Task<MemoryStream> arg)
        {
            pdrBusy = false;
            ViewModel.IsReady = true;
            // Exception is checked before Result because reading Result of a faulted task throws
            // again.
            if (arg.Exception != null)
            {
                ViewModel.LogError("Exception occured generating report", arg.Exception);
            }
            else if (arg.Result == null)
            {
                ViewModel.LogWarn("No report was generated", null);
            }
            else
            {
                ViewModel.OnPatientDataReportCompleteCommand.Execute(arg.Result);
            }
        }

        /// <summary>
        /// Same handling as OnReportComplete, except that a non-null stream goes to the CSV
        /// completion command.
        /// </summary>
        private void OnCSVReportComplete(Task<MemoryStream> arg)
        {
            pdrBusy = false;
            ViewModel.IsReady = true;
            if (arg.Exception != null)
            {
                ViewModel.LogError("Exception occured generating report", arg.Exception);
            }
            else if (arg.Result == null)
            {
                ViewModel.LogWarn("No report was generated", null);
            }
            else
            {
                ViewModel.OnPatientDataCsvReportCompleteCommand.Execute(arg.Result);
            }
        }
    }
}
