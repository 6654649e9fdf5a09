using System.ComponentModel;
using LANBEREX.IDM.Mobile.ViewModel.Popup;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages.Popup
{
    /// <summary>
    /// A popup for BD Message Alerts.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BDMessageAlertModalPage : BDBaseAlertModalPage<BDMessageAlertModalViewModel>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public BDMessageAlertModalPage()
        {
            // The template and buttons are not set here. They are applied in OnAppearing, so a
            // page that never appears never has its buttons or title configured.
            InitializeComponent();
        }

        /// <summary>
        /// Updates the UI components in the page.
        /// </summary>
        private void Initialize()
        {
            // Set template of view
            ConfigureTemplate(false);

            // Set dynamic properties in view
            UpdateButtons();
            UpdateTitle();
        }

        /// <summary>
        /// Called when the ViewModel has been changed.
        /// </summary>
        /// <param name="sender">Who invoked the method.</param>
        /// <param name="e">Arguments about the viewmodel context.</param>
        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Call Base implementation for events like IsBusy
            base.OnViewModelPropertyChanged(sender, e);


            // Each property maps to exactly one control in the template, so only that control is
            // refreshed. Properties not listed here, such as Body, reach the page through the XAML
            // binding instead.
            if (e.PropertyName == nameof(ViewModel.ConfirmButtonText))
            {
                UpdateConfirmButton();
            }

            else if (e.PropertyName == nameof(ViewModel.CancelButtonText))
            {
                UpdateCancelButton();
            }

            else if (e.PropertyName == nameof(ViewModel.DefaultButtonText))
            {
                UpdateDefaultButton();
            }

            else if (e.PropertyName == nameof(ViewModel.Title))
            {
                UpdateTitle();
            }
        }

        /// <summary>
        /// Updates both the cancel and confirm button text and command.
        /// </summary>
        private void UpdateButtons()
        {
            // The same three setters are reused by OnViewModelPropertyChanged, so a button set
            // here looks the same as one updated later from the view model.
            UpdateConfirmButton();
            UpdateCancelButton();
            UpdateDefaultButton();
        }

        /// <summary>
        /// Updates just the confirm button of the modal.
        /// </summary>
        private void UpdateConfirmButton()
        {
            // Text and command are always passed together, so a change to ConfirmButtonText also
            // reapplies ConfirmButtonCommand as it stands at that moment.
            controlTemplate.SetConfirmButton(this, ViewModel.ConfirmButtonText, ViewModel.ConfirmButtonCommand);
        }

        /// <summary>
        /// Updates just the cancel button of the modal.
        /// </summary>
        private void UpdateCancelButton()
        {
            controlTemplate.SetCancelButton(this, ViewModel.CancelButtonText, ViewModel.CancelButtonCommand);
        }

        /// <summary>
        /// Updates just the default button of the modal.
        /// </summary>
        private void UpdateDefaultButton()
        {
            controlTemplate.SetDefaultButton(this, ViewModel.DefaultButtonText, ViewModel.DefaultButtonCommand);
        }

        /// <summary>
        /// Updates just the title of the modal.
        /// </summary>
        private void UpdateTitle()
        {
            // The title lives in the control template, not in this page's XAML, so it has to be
            // pushed in code whenever Title changes.
            controlTemplate.SetTitle(this, ViewModel.Title);
        }

        /// <summary>
        /// Called when the view is loaded and is about to be visible.
        /// </summary>
        protected override void OnAppearing()
        {
            // Call base functionalty at the START of the method
            base.OnAppearing();

            // Initialie
            Initialize();
        }
    }
}
