/*
 * Shows a full-page popup for choosing a date range and, when the button is pressed, builds a PDF
 * report from the view model and the page's main container. The view model's IsReady flag drives
 * the spinner through property-change notifications, and its dates are copied into the pickers
 * when they change. Completion re-enables the page, then either passes the stream to the view
 * model's completion command or logs an error or warning.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using LANBEREX.IDM.Mobile.ViewModel.Data;
using GalaSoft.MvvmLight.Command;
using Pelnoro.PdfView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdrPopup : BDFullPagePopup<PdrPopupViewModel> {

        /// <summary>
        /// Blocks a second generation while one is pending; cleared on completion or on a
        /// synchronous failure.
        /// </summary>
        private bool pdrBusy;

        public PdrPopup() : base(38d, (Color)Application.Current.Resources["PgBackgroundColor"], true, true, false) {
            InitializeComponent();
            HasSystemPadding = Device.RuntimePlatform == "Android";
            // Both pickers are capped at today, so no future date can be chosen.
            FromDatePicker.MaximumDate = DateTimeOffset.Now.Date;
            ToDatePicker.MaximumDate = DateTimeOffset.Now.Date;
            GenerateButton.Clicked += GenerateButton_Clicked;
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            if (!ViewModel.IsReady) {
                ShowSpinner();
            }
        }

        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e) {
            base.OnViewModelPropertyChanged(sender, e);
            if (e.PropertyName == "IsReady") {
                if (ViewModel.IsReady) {
                    HideSpinner();
                    return;
                }
                ShowSpinner();
                return;
            }
            if (e.PropertyName == "FromDate") {
                // A default DateTime means no date is set yet, so the picker keeps its current
                // date instead of jumping to year 1.
                if (ViewModel.FromDate != default(DateTime)) {
                    FromDatePicker.Date = ViewModel.FromDate;
                }
            } else if (e.PropertyName == "ToDate") {
                if (ViewModel.ToDate != default(DateTime)) {
                    ToDatePicker.Date = ViewModel.ToDate;
                }
            }
        }

        protected override void OnDisappearing() {
            base.OnDisappearing();
            GenerateButton.Clicked -= GenerateButton_Clicked;
        }

        private void GenerateButton_Clicked(object sender, EventArgs e) {
            // When a CSV report is available, the PDF path is skipped entirely.
            if (ViewModel.IsCSVReportAvailable) {
                return;
            }
            if (pdrBusy) {
                return;
            }
            // Setting this false raises the change that shows the spinner.
            ViewModel.IsReady = false;
            pdrBusy = true;
            try {
                MainScrollView.IsEnabled = false;
                PdrPdfViewGenerator generator = new PdrPdfViewGenerator(ViewModel, MainContainer);
                // The continuation runs whether the task succeeds or faults; the catch only covers
                // failures thrown before the task is returned.
                generator.GeneratePdf().ContinueWith(OnReportComplete);
            } catch (Exception ex) {
                ViewModel.LogError("Error generating PDF PDR", ex, null);
                pdrBusy = false;
                MainScrollView.IsEnabled = true;
            }
        }

        private void OnReportComplete(Task<MemoryStream> arg) {
            pdrBusy = false;
            Device.BeginInvokeOnMainThread(() => MainScrollView.IsEnabled = true);
            ViewModel.IsReady = true;
            // Exception is checked first because reading Result on a faulted task would throw.
            if (arg.Exception != null) {
                ViewModel.LogError("Exception occured generating report", arg.Exception, null);
                return;
            }
            if (arg.Result == null) {
                ViewModel.LogWarn("No report was generated", null);
                return;
            }
            ViewModel.OnPatientDataReportCompleteCommand.Execute(arg.Result);
        }
    }
}
