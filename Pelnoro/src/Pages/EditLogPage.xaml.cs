/*
 * Shows a popup for editing one log record. Whenever the view model's medication name changes, the
 * page copies the view model's name, dosage, time and units into the logEntry control. Deleting
 * asks the user to confirm before running the view model's delete command.
 */
using System;
using LANBEREX.IDM.Mobile.Enums;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.ViewModel;
using GalaSoft.MvvmLight.Command;
using Pelnoro.Branding;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditLogPage : BDSemiFullPagePopup<EditLogViewModel>
    {
        public EditLogPage()
        {
            InitializeComponent();

            BackgroundColor = Color.Transparent;
            // MainContainer is assigned after InitializeComponent because the XAML-named element
            // exists only once the markup has loaded.
            this.Container = MainContainer;
        }

        protected override void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);
            if (e.PropertyName == nameof(ViewModel.MedicatioName))
            {
                // A name equal to the blood sugar resource text selects BLOOD_GLUCOSE, and any
                // other name selects INSULIN.
                logEntry.EntryType = ViewModel.MedicatioName == AppResources.LogDataBloodSugar ? LogDataType.BLOOD_GLUCOSE : LogDataType.INSULIN;
                logEntry.DataTypeName = ViewModel.MedicatioName;
                logEntry.DataUnit = ViewModel.MedicatioName == AppResources.LogDataBloodSugar ? null : AppResources.LogDataInsulinUnit;
                logEntry.Value = ViewModel.Dosage;
                logEntry.DateTime = ViewModel.Time;
                logEntry.ShowValue = true;
                logEntry.DataUnit = ViewModel.Units;
            }
        }

        private void OnLogEntriesFocused(object sender, EventArgs args)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The call is queued on the main thread so the logEntry control is changed from
                // the UI thread.
                logEntry.SetFocus(false);
            });

        }

        protected async void OnDelete(object sender, EventArgs args)
        {
            var action = await this.DisplayActionSheet(null, AppResources.CancelText, AppResources.DeleteText);
            // Cancel or dismissing the sheet returns some other value, so the delete command runs
            // only after an explicit choice.
            if (action == AppResources.DeleteText)
            {
                ViewModel.DeleteLogCommand.Execute(null);
            }
        }
    }
}
