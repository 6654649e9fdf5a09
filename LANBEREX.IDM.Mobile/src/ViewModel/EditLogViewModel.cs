/*
 * Lets the user view and delete one logged entry, either a blood glucose reading or an insulin
 * dose, in a modal page. OnNavigationStarted fills the shown fields and the underlying record from
 * a dictionary of navigation parameters, and derives the unit label from the entry kind. The
 * delete command uses the same entry-kind test to choose between the blood glucose store and the
 * dose logging service, then dismisses the dashboard popup and closes every modal page; the update
 * command does only that dismissal and closing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.DoseCapture;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using GalaSoft.MvvmLight.Messaging;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class EditLogViewModel : BaseBottomlessViewModel
    {
        /// <summary>
        /// Backing field for MedicatioName; its value also serves as the entry-kind test, since a
        /// match with the localized blood sugar label marks a glucose entry.
        /// </summary>
        private string _medicatioName;
        private DateTimeOffset _time;
        private string _dosage;
        private string _units;
        private readonly IDoseLoggingService doseLoggingService;
        private readonly IPersonalDataService personalDataService;

        public string MedicatioName
        {
            get => _medicatioName;
            set
            {
                _medicatioName = value;
                RaisePropertyChanged(nameof(MedicatioName));
            }
        }

        public DateTimeOffset Time
        {
            get => _time;
            set
            {
                _time = value;
                RaisePropertyChanged(nameof(Time));
            }
        }

        public string Dosage
        {
            get => _dosage;
            set
            {
                _dosage = value;
                RaisePropertyChanged(nameof(Dosage));
            }
        }

        public string Units
        {
            get => _units;
            set
            {
                _units = value;
                RaisePropertyChanged(nameof(Units));
            }
        }

        /// <summary>
        /// DeleteLog uses only one of DoseEvent and BloodGlucoseLogEntry, chosen by MedicatioName;
        /// both are filled from the navigation parameters.
        /// </summary>
        public IDoseEvent DoseEvent { get; set; }
        public BloodGlucoseLogEntry BloodGlucoseLogEntry { get; set; }

        public ExclusiveRelayCommand UpdateLogCommand { get; private set; }
        public ExclusiveRelayCommand DeleteLogCommand { get; private set; }

        public EditLogViewModel(IDoseLoggingService doseLoggingService, IPersonalDataService personalDataService)
        {
            this.doseLoggingService = doseLoggingService;
            this.personalDataService = personalDataService;

            UpdateLogCommand = new ExclusiveRelayCommand(UpdateLog);
            DeleteLogCommand = new ExclusiveRelayCommand(async () => await DeleteLog());
        }

        /// <summary>
        /// The delete is awaited before the dismissal message is sent, so the dashboard is told to
        /// dismiss only after the record is removed; a glucose entry is removed by its Id and
        /// DateTime.
        /// </summary>
        private async Task DeleteLog()
        {
            if (MedicatioName == AppResources.LogDataBloodSugar)
                await BGEventDataService.DeleteAsync(BloodGlucoseLogEntry.Id, BloodGlucoseLogEntry.DateTime);
            else
                await doseLoggingService.DeleteInjection(DoseEvent as DoseEvent);

            messageQueue.Send(new PopupPageDismissalMessage { PageName = nameof(DashboardHomeViewModel) });

            CloseAllModalCommand.Execute(null);
        }

        private void UpdateLog()
        {
            messageQueue.Send(new PopupPageDismissalMessage { PageName = nameof(DashboardHomeViewModel) });

            CloseAllModalCommand.Execute(null);
        }

        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);

            // Any parameter other than a Dictionary<string, object> leaves every field as it was,
            // Units included.
            if (parameters == null || !(parameters is Dictionary<string, object>))
                return;

            var inputParams = parameters as Dictionary<string, object>;

            // Time is unboxed directly, so a value under this key that is not a DateTimeOffset
            // throws InvalidCastException.
            if (inputParams.ContainsKey("Time"))
                Time = (DateTimeOffset)inputParams["Time"];

            if (inputParams.ContainsKey("Dosage"))
                Dosage = inputParams["Dosage"].ToString();

            if (inputParams.ContainsKey("MedicatioName"))
                MedicatioName = inputParams["MedicatioName"].ToString();

            if (inputParams.ContainsKey("DoseEvent"))
                DoseEvent = inputParams["DoseEvent"] as IDoseEvent;

            if (inputParams.ContainsKey("BloodGlucoseLogEntry"))
                BloodGlucoseLogEntry = inputParams["BloodGlucoseLogEntry"] as BloodGlucoseLogEntry;

            // Runs after MedicatioName is read so the unit matches the entry kind: a glucose entry
            // shows the user's preferred glucose unit, any other entry the insulin unit label.
            Units = MedicatioName == AppResources.LogDataBloodSugar ? personalDataService.GetUserPreferredBGUnit().ToString() : AppResources.LogDataInsulinUnit;
        }
    }
}
