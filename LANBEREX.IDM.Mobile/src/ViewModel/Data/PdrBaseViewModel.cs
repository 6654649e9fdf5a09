using System;
using System.Threading.Tasks;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils;

namespace LANBEREX.IDM.Mobile.ViewModel.Data
{
    public class PdrBaseViewModel : DataVisualizationViewModel
    {
        private bool _isValid;
        private bool _hasError;

        private DateTime _fromDate;
        private DateTime _toDate;

        public string _errorText;

        /// <summary>
        /// Text to display if the dates are invalid
        /// </summary>
        public string ErrorText { get => _errorText; set { _errorText = value; RaisePropertyChanged(nameof(ErrorText)); HasError = _hasError = !string.IsNullOrEmpty(_errorText); IsValid = !HasError; } }

        /// <summary>
        /// Bool to display if the Dates are valid and can be submitted
        /// </summary>
        public bool IsValid { get { return _isValid; } set { _isValid = value; RaisePropertyChanged(nameof(IsValid)); } }

        /// <summary>
        /// Bool to display if there is the text label error
        /// </summary>
        public bool HasError { get { return _hasError; } set { _hasError = value; RaisePropertyChanged(nameof(HasError)); } }

        /// <summary>
        /// The from date time for the PDR
        /// </summary>
        public DateTime FromDate { get => _fromDate; set { _fromDate = value; RaisePropertyChanged(nameof(FromDate)); ValidateDates(nameof(FromDate)); } }

        /// <summary>
        /// The to date time for the PDR
        /// </summary>
        public DateTime ToDate { get => _toDate; set { _toDate = value; RaisePropertyChanged(nameof(ToDate)); ValidateDates(nameof(ToDate)); } }

        public PdrBaseViewModel() : base()
        {
        }

        public async override Task<PatientReportData> GeneratePatientReportData()
        {
            IsReady = false;

            try
            {
                // Counts only calendar month numbers, so December to January gives 11, not 1.
                var monthsDifference = Math.Abs(ToDate.Month - FromDate.Month);

                var range = new Model.DataVis.DateRange(Model.DataVis.DateRange.DateRangeType.Custom)
                {
                    StartDateTime = FromDate,
                    EndDateTime = ToDate,
                    Month = monthsDifference
                };

                SelectedDateRange = range;

                // Both data sets load in parallel before the base class builds the report. Insulin
                // reaches the To day's last second, as the summary range does for BG and steps.
                await Task.WhenAll(RefreshLoggingSummaryData(SelectedDateRange.StartDateTime.DateTime, SelectedDateRange.EndDateTime.DateTime),
                    RefreshInsulinDoseLogData(SelectedDateRange.StartDateTime.DateTime, SelectedDateRange.EndDateTime.DateTime.Date.AddDays(1).AddSeconds(-1)));

                return await base.GeneratePatientReportData();
            }
            catch (Exception ex)
            {
                LogError("Unable to generate PDR", ex);
            }
            finally
            {
                IsReady = true;
            }

            // Reached only after a logged failure, so callers get null instead of an exception.
            return null;
        }

        private void ValidateDates(string fieldChanged = "")
        {
            // Moves the other date to keep the span at 60 days; setting it re-enters
            // ValidateDates, which then finds the span within bounds. Example: ToDate of 1 March
            // pulls FromDate back to 31 December.
            if (Math.Abs((ToDate - FromDate).TotalDays) > 60)
            {
                if (fieldChanged.Equals(nameof(ToDate)))
                    FromDate = ToDate.AddDays(-60);

                if (fieldChanged.Equals(nameof(FromDate)))
                    ToDate = FromDate.AddDays(60);
            }

            // Checked after clamping, so a reversed range still reports an error rather than being
            // silently swapped.
            if (ToDate.Date < FromDate.Date)
            {
                ErrorText = AppResources.PdrGenerateErrorToIsBeforeFrom;
                return;
            }

            // Compares whole days, so a span of exactly 60 days is allowed.
            if (ToDate.Date.AddDays(-60).Date > FromDate.Date)
            {
                ErrorText = AppResources.PdrGenerateErrorGreaterThan2Months;
                return;
            }

            ErrorText = null;
        }
    }
}
