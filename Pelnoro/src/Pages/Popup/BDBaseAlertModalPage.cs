/*
 * Base page for modal alert popups whose title and up to three buttons (confirm, cancel, default)
 * come from a view model derived from BaseBDAlertModalViewModel. ConfigureTemplate applies a
 * BDAlertPopupTemplate and copies the view model's title and button texts and commands into it.
 * Later property-change notifications push only the changed piece back into that template.
 * controlTemplate is assigned only in ConfigureTemplate, so a subclass must call it before any
 * matching property change reaches OnViewModelPropertyChanged, which uses the field.
 */
using System.ComponentModel;
using LANBEREX.IDM.Mobile.ViewModel.Popup;
using Pelnoro.Pages.Templates;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Pelnoro.Pages.Popup
{
    public abstract class BDBaseAlertModalPage<T> : BDPopupPage<T> where T : BaseBDAlertModalViewModel
    {
        protected BDAlertPopupTemplate controlTemplate;

        public BDBaseAlertModalPage()
        {
        }

        protected virtual void ConfigureTemplate(bool useDefaultAnimation = true)
        {
            // ARGB hex with alpha 0x80 gives a half-transparent black backdrop behind the alert.
            this.BackgroundColor = Color.FromHex("#80000000");
            this.Opacity = 1;

            controlTemplate = BDAlertPopupTemplate.SetTemplate(this, useDefaultAnimation);
            controlTemplate.SetTitle(this, ViewModel.Title);
            controlTemplate.SetConfirmButton(this, ViewModel.ConfirmButtonText, ViewModel.ConfirmButtonCommand);
            controlTemplate.SetCancelButton(this, ViewModel.CancelButtonText, ViewModel.CancelButtonCommand);
            controlTemplate.SetDefaultButton(this, ViewModel.DefaultButtonText, ViewModel.DefaultButtonCommand);
            // Taps on the backdrop do not dismiss the alert, so it closes only through its buttons
            // or the back button.
            this.CloseWhenBackgroundIsClicked = false;
        }

        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Text and command are re-sent together, so changing either one refreshes the whole
            // button.
            if (e.PropertyName == nameof(ViewModel.ConfirmButtonText) ||
                e.PropertyName == nameof(ViewModel.ConfirmButtonCommand))
            {
                controlTemplate.SetConfirmButton(this, ViewModel.ConfirmButtonText, ViewModel.ConfirmButtonCommand);
            }
            else if (e.PropertyName == nameof(ViewModel.CancelButtonText) ||
                     e.PropertyName == nameof(ViewModel.CancelButtonCommand))
            {
                controlTemplate.SetCancelButton(this, ViewModel.CancelButtonText, ViewModel.CancelButtonCommand);
            }
            else if (e.PropertyName == nameof(ViewModel.DefaultButtonText) ||
                     e.PropertyName == nameof(ViewModel.DefaultButtonCommand))
            {
                controlTemplate.SetDefaultButton(this, ViewModel.DefaultButtonText, ViewModel.DefaultButtonCommand);
            }
            else if (e.PropertyName == nameof(ViewModel.Title))
            {
                controlTemplate.SetTitle(this, ViewModel.Title);
            }

            // The base handler runs for every property, matched or not.
            base.OnViewModelPropertyChanged(sender, e);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press, so the page itself is not popped; otherwise
            // the base handling applies.
            if (ViewModel.IsBackButtonEnabled && ViewModel.BackButtonCommand != null)
            {
                ViewModel.BackButtonCommand.Execute(null);
                return true;
            }

            return base.OnBackButtonPressed();
        }
    }
}
