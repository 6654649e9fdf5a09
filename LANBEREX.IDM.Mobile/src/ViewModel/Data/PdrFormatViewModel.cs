/*
 * Drives the report-format screen. Navigation supplies the from and to dates, which the base class
 * checks and clamps as each is set. Each appearance rebuilds the format list with PDF and, when
 * the feature service allows, CSV. Picking a format leaves only that option selected and turns on
 * generation, and the generate command runs the base report generation.
 */
using System;
using System.Collections.ObjectModel;
using LANBEREX.IDM.Mobile.Model.DataVis;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Xamarin.Forms;

namespace LANBEREX.IDM.Mobile.ViewModel.Data
{
    public class PdrFormatViewModel : PdrBaseViewModel
    {
        private bool _canGenerate;
        private string _selectedFormat;
        private ObservableCollection<PdrFormat> _formatOptions;

        public ExclusiveAsyncCommand GenerateReportCommand { get; set; }
        public ExclusiveRelayCommand<PdrFormat> UpdateFormatCommand { get; private set; }

        public PdrFormatViewModel() : base()
        {
            // The command argument is ignored. The base method builds the custom date range, loads
            // both data sets and returns the report, or null on failure.
            GenerateReportCommand = new ExclusiveAsyncCommand((args) => GeneratePatientReportData());
            UpdateFormatCommand = new ExclusiveRelayCommand<PdrFormat>(SelectFormat);
        }

        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);

            // Parameters must be a DateTime array with at least two entries. Anything else throws
            // at the cast or the index.
            var dates = (DateTime[])parameters;
            // FromDate is validated against the previous ToDate first, which may clamp ToDate for
            // a moment. The ToDate assignment that follows overwrites that value and re-validates:
            // a span over 60 days moves FromDate to exactly 60 days before ToDate.
            FromDate = dates[0];
            ToDate = dates[1];
        }

        public override async void OnPageAppearing()
        {
            // A new collection on each appearance keeps options from piling up on return visits.
            // Its new PdrFormat items all start unselected.
            FormatOptions = new ObservableCollection<PdrFormat>();
            FormatOptions.Add(new PdrFormat("PDF", false));

            AddRemoveCSVOption(FormatOptions);
        }

        public override async void OnPageDisappearing()
        {
            // Leaving the screen removes this view model's page from navigation.
            navigationService.RemovePage<PdrFormatViewModel>();
        }

        /// <summary>
        /// Is the Generate button enabled
        /// </summary>
        public bool CanGenerate { get => _canGenerate; set { _canGenerate = value; RaisePropertyChanged(nameof(CanGenerate)); } }

        /// <summary>
        /// The selected format [name] (PDF, CSV, etc)
        /// </summary>
        public string SelectedFormat { get => _selectedFormat; set { _canGenerate = true; _selectedFormat = value; RaisePropertyChanged(nameof(SelectedFormat)); } }

        /// <summary>
        /// The file format options that are available
        /// </summary>
        public ObservableCollection<PdrFormat> FormatOptions { get => _formatOptions; set { _formatOptions = value; RaisePropertyChanged(nameof(FormatOptions)); } }

        /// <summary>
        /// Clearing every option first leaves only the tapped one selected. The tapped format must
        /// not be null.
        /// </summary>
        private async void SelectFormat(PdrFormat format)
        {
            foreach (var pdfFormat in FormatOptions)
            {
                pdfFormat.IsSelected = false;
            }

            format.IsSelected = true;

            SelectedFormat = format.Label;

            // The SelectedFormat setter changes the flag without raising a change, so this
            // assignment is what notifies the Generate button.
            CanGenerate = true;
        }

        private void AddRemoveCSVOption(ObservableCollection<PdrFormat> pdrFormats)
        {
            // CSV is appended after PDF only when the feature service reports it available.
            if (FeatureEnabledService.IsCSVReportAvailable())
            {
                pdrFormats.Add(new PdrFormat("CSV", false));
            }
        }
    }
}
