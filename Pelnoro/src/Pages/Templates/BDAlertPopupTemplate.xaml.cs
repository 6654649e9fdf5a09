/*
 * Attaches an alert-style control template to a popup page and then fills in its title and up to
 * three buttons (confirm, cancel, default). SetTemplate builds the template, assigns it to the
 * page and can apply a scale animation. Each Set* call looks up a named element through the page,
 * gives it the page's binding context if it has none, and shows or hides it depending on whether
 * text was supplied.
 */
using Pelnoro.Extensions;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BDAlertPopupTemplate : ControlTemplate
    {
        /// <summary>
        /// Returns the new template so the caller can go on to call its Set* methods; passing false
        /// for useDefaultAnimation leaves the page's Animation as it was.
        /// </summary>
        public static BDAlertPopupTemplate SetTemplate(PopupPage parent, bool useDefaultAnimation = true)
        {
            var template = new BDAlertPopupTemplate(parent);
            parent.ControlTemplate = template;

            if (useDefaultAnimation)
                EnableAnimation(parent);

            return template;
        }

        /// <summary>
        /// The parent is not stored here, so every lookup and Set* method takes the page again as
        /// an argument.
        /// </summary>
        protected BDAlertPopupTemplate(PopupPage parent)
        {
            InitializeComponent();
        }

        protected Button ConfirmButton(Page parent) => parent.FindElementByName<Button>("confirmButton");

        protected Button CancelButton(Page parent) => parent.FindElementByName<Button>("cancelButton");

        protected Button DefaultButton(Page parent) => parent.FindElementByName<Button>("defaultButton");

        protected StackLayout ConfirmButtonStack(Page parent) => parent.FindElementByName<StackLayout>("confirmButtonStack");

        protected StackLayout CancelButtonStack(Page parent) => parent.FindElementByName<StackLayout>("cancelButtonStack");

        protected StackLayout DefaultButtonStack(Page parent) => parent.FindElementByName<StackLayout>("defaultButtonStack");

        protected Label Title(Page parent) => parent.FindElementByName<Label>("title");

        public static void EnableAnimation(PopupPage page)
        {
            // The popup scales in from 1.2 to full size over 400 ms and scales out to 0.8 over 300
            // ms, centred, with the background animated too.
            page.Animation = new ScaleAnimation(MoveAnimationOptions.Center, MoveAnimationOptions.Center)
            {
                DurationIn = 400,
                DurationOut = 300,
                EasingIn = Easing.SinOut,
                EasingOut = Easing.SinIn,
                HasBackgroundAnimation = true,
                ScaleIn = 1.2,
                ScaleOut = 0.8
            };
        }

        public void SetTitle(Page parent, string text)
        {
            var titleLabel = Title(parent);

            InheritBindingContext(titleLabel, parent);

            // Null or empty text both hides the label and clears it, so an earlier title cannot
            // reappear if the label is later made visible.
            if (string.IsNullOrEmpty(text))
            {
                titleLabel.IsVisible = false;
                titleLabel.Text = "";
                return;
            }

            titleLabel.Text = text;
            titleLabel.IsVisible = true;
        }

        public Button SetConfirmButton(Page parent, string text, ICommand command)
        {
            return SetButton(ConfirmButton(parent), parent, ConfirmButtonStack(parent), text, command);
        }

        public Button SetCancelButton(Page parent, string text, ICommand command)
        {
            return SetButton(CancelButton(parent), parent, CancelButtonStack(parent), text, command);
        }

        public Button SetDefaultButton(Page parent, string text, ICommand command)
        {
            return SetButton(DefaultButton(parent), parent, DefaultButtonStack(parent), text, command);
        }

        protected Button SetButton(Button button, Page parent, StackLayout buttonStack, string text, ICommand command)
        {
            InheritBindingContext(button, parent);

            // Empty text hides the whole stack rather than just the button, so its layout space
            // disappears as well. The button's previous Text and Command are left as they were.
            if (string.IsNullOrEmpty(text))
            {
                buttonStack.IsVisible = false;
                return button;
            }

            buttonStack.IsVisible = true;
            button.Text = text;
            button.Command = command;

            return button;
        }

        /// <summary>
        /// Only fills in a missing context. An element that already has one keeps it, and a null
        /// element is skipped.
        /// </summary>
        private void InheritBindingContext(VisualElement element, VisualElement parent)
        {
            if (element != null && element.BindingContext == null && parent.BindingContext != null)
                element.BindingContext = parent.BindingContext;
        }
    }
}
