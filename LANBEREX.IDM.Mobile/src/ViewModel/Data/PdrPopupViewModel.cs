/*
 * Backs a popup where the user picks a report date range. When navigation starts, the range
 * defaults to the last seven days. The command then does one of two things: if a CSV report is
 * available, it opens the format page with the chosen dates; otherwise it generates the patient
 * report data. ValidateDates caps the range at 60 days and sets ErrorText.
 */
using System;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.ViewModel.Data
{
    public class PdrPopupViewModel : PdrBaseViewModel
    {
        #region Properties

        public ExclusiveRelayCommand GoToPdrFormatCommand { get; set; }

        #endregion

        public PdrPopupViewModel()
        {
            GoToPdrFormatCommand = new ExclusiveRelayCommand(GoToPdrFormat);
            // The null-conditional leaves DateFormat null when Localize is null.
            DateFormat = Localize?.GetCurrentCultureInfo().DateTimeFormat.ShortDatePattern;
        }

        /// <summary>
        /// String representation of the current system date format to use while generating the Report
        /// </summary>
        public string DateFormat { set; get; }

        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);
            // Subtracting 6 days, not 7, gives seven calendar days counting today.
            FromDate = DateTimeOffset.Now.AddDays(-6).DateTime;
            ToDate = DateTimeOffset.Now.DateTime;
        }

        /// <summary>
        /// Uses the same condition that picks the branch in GoToPdrFormat.
        /// </summary>
        public string GenerateButtonText 
            => !IsCSVReportAvailable ? AppResources.PdrGenerateButton : AppResources.NextButtonText;

        #region Private methods

        private async void GoToPdrFormat()
        {
            if (IsCSVReportAvailable)
            {
                DateTime[] dates = new[] { FromDate, ToDate };
                // Modal pages are closed first, then the dates go on as a two-element array, from
                // before to.
                navigationService.CloseAllModalPages(true);
                navigationService.NavigateTo<PdrFormatViewModel>(dates, true, false);
            }
            else
            {
                await GeneratePatientReportData();         
            }
        }

        /// <summary>
        /// Validate Dates between range while selecting From and To dateTime
        /// </summary>
        /// <param name="fieldChanged">Used track to which field date is changed</param>
        private void ValidateDates(string fieldChanged = "")
        {
            // The field that was not edited moves to keep the range at 60 days. For example, From
            // on day 0 and To changed to day 90 moves From to day 30.
            if (Math.Abs((ToDate - FromDate).TotalDays) > 60)
            {
                if (fieldChanged.Equals("ToDate")) FromDate = ToDate.AddDays(-60);
                if (fieldChanged.Equals("FromDate")) ToDate = FromDate.AddDays(60);
            }

            if (ToDate.Date < FromDate.Date)
            {
                ErrorText = AppResources.PdrGenerateErrorToIsBeforeFrom;
                return;
            }
            // Catches ranges still over 60 days when no field name matched above.
            if (ToDate.Date.AddDays(-60).Date > FromDate.Date)
            {
                ErrorText = AppResources.PdrGenerateErrorGreaterThan2Months;
                return;
            }

            ErrorText = null;
        }
        #endregion
    }
}
