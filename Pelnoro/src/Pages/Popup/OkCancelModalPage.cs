/*
 * Provides a base for modal popups with a title, messages, a cancel button on the left and an OK
 * button on the right, all taken from the view model. ConfigureTemplate must run first because it
 * creates controlTemplate, which the property-change handler and derived pages then use. A
 * property change refreshes only the part it names. The hardware back button goes to the view
 * model's BackButtonCommand when that is enabled and set.
 */
using LANBEREX.IDM.Mobile.ViewModel.Popup;
using GalaSoft.MvvmLight.Command;
using System.ComponentModel;
using Xamarin.Forms;

namespace Pelnoro.Pages.Popup
{
    public abstract class OkCancelModalPage<T> : BDPopupPage<T>
        where T : OkCancelModalViewModal
    {
        /// <summary>
        /// This is null until ConfigureTemplate runs, and every later title, message or button
        /// update goes through it.
        /// </summary>
        protected Templates.NativePopUpTemplate controlTemplate;

        public OkCancelModalPage() : base()
        {
        }

        /// <summary>
        /// useDefaultAnimation is handed to the template, and ListModalPage passes false. Taps on
        /// the backdrop do not close the popup.
        /// </summary>
        protected virtual void ConfigureTemplate(bool useDefaultAnimation = true)
        {
            // Semi-transparent black backdrop; the page content itself stays fully opaque.
            BackgroundColor = Color.FromHex("#80000000");
            Opacity = 1;
            controlTemplate = Templates.NativePopUpTemplate.SetTemplate(this, useDefaultAnimation);
            controlTemplate.SetTitle(this, ViewModel.Title);
            controlTemplate.SetMessages(this, ViewModel.Messages);
            controlTemplate.SetLeftButton(this, ViewModel.CancelLabel, ViewModel.CancelCommand);
            controlTemplate.SetRightButton(this, ViewModel.OkLabel, ViewModel.OkCommand);
            CloseWhenBackgroundIsClicked = false;
        }

        /// <summary>
        /// Only the piece matching the changed property is refreshed. For example, a CancelLabel
        /// change resets just the left button with the current label and command. The base handler
        /// then runs for every property.
        /// </summary>
        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CancelLabel" || e.PropertyName == "CancelCommand")
            {
                controlTemplate.SetLeftButton(this, ViewModel.CancelLabel, ViewModel.CancelCommand);
            }
            else if (e.PropertyName == "OkLabel" || e.PropertyName == "OkCommand")
            {
                controlTemplate.SetRightButton(this, ViewModel.OkLabel, ViewModel.OkCommand);
            }
            else if (e.PropertyName == "Title")
            {
                controlTemplate.SetTitle(this, ViewModel.Title);
            }
            else if (e.PropertyName == "Messages")
            {
                controlTemplate.SetMessages(this, ViewModel.Messages);
            }
            base.OnViewModelPropertyChanged(sender, e);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press; otherwise the base popup handling applies.
            if (ViewModel.IsBackButtonEnabled && ViewModel.BackButtonCommand != null)
            {
                ViewModel.BackButtonCommand.Execute(null);
                return true;
            }
            return base.OnBackButtonPressed();
        }
    }
}
