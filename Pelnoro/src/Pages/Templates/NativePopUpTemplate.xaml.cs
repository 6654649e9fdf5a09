/*
 * Supplies a popup control template and helpers that fill its named parts on a PopupPage.
 * SetTemplate attaches a new template to the page and can also apply a scale animation. Callers
 * then use the returned instance to set the title, the message lines and the left and right
 * buttons. Each setter finds its element by name on the page, gives it the page's binding context
 * if it has none, and shows or hides it depending on whether content was supplied.
 */
using Pelnoro.Components;
using Pelnoro.Extensions;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NativePopUpTemplate :
        ControlTemplate
    {
        /// <summary>
        /// Returns the instance whose setters fill the template's parts. When useDefaultAnimation
        /// is false, the page keeps whatever Animation it already had.
        /// </summary>
        public static NativePopUpTemplate SetTemplate(
            PopupPage parent,
            bool useDefaultAnimation = true)
        {
            var template = new NativePopUpTemplate(parent);
            parent.ControlTemplate = template;

            if (useDefaultAnimation)
            {
                EnableAnimation(parent);
            }
            return template;
        }

        protected NativePopUpTemplate(PopupPage parent)
        {
            InitializeComponent();
        }

        protected Button LeftButton(Page parent)
        {
            return parent.FindElementByName<Button>("leftButton");
        }

        protected Button RightButton(Page parent)
        {
            return parent.FindElementByName<Button>("rightButton");
        }

        protected Label Title(Page parent)
        {
            return parent.FindElementByName<Label>("title");
        }

        protected BoxView VerticalDividerLine(Page parent)
        {
            return parent.FindElementByName<BoxView>("buttonDividerVertical");
        }

        protected StackLayout MessageContainer(Page parent)
        {
            return parent.FindElementByName<StackLayout>("messageContainer");
        }

        /// <summary>
        /// Replaces page.Animation with a scale centred on the page. It scales in from 1.2 over 400
        /// ms with SinOut easing, scales out to 0.8 over 300 ms with SinIn easing, and also
        /// animates the background.
        /// </summary>
        public static void EnableAnimation(PopupPage page)
        {
            page.Animation = new ScaleAnimation(
                MoveAnimationOptions.Center,
                MoveAnimationOptions.Center)
            {
                ScaleIn = 1.2d,
                ScaleOut = 0.8d,
                DurationIn = 400,
                DurationOut = 300,
                EasingIn = Easing.SinOut,
                EasingOut = Easing.SinIn,
                HasBackgroundAnimation = true
            };
        }

        public void SetTitle(Page parent, string text)
        {
            Label title = Title(parent);
            InheritBindingContext(title, parent);
            // Null and empty text both hide the title and reset its text, so a later call with
            // text makes it visible again.
            if (string.IsNullOrEmpty(text))
            {
                title.IsVisible = false;
                title.Text = "";
                return;
            }
            title.Text = text;
            title.IsVisible = true;
        }

        public void SetMessages(Page parent, IEnumerable<string> messages)
        {
            StackLayout container = MessageContainer(parent);
            InheritBindingContext(container, parent);
            // Null or no messages hides the container and removes any lines from an earlier call.
            if (messages == null || messages.Any() == false)
            {
                container.IsVisible = false;
                container.Children.Clear();
                return;
            }

            // Old lines are removed first, so repeated calls replace the list rather than append
            // to it.
            container.Children.Clear();
            NativePopupTemplateMessage templatedTextElement = new NativePopupTemplateMessage();
            // Each message gets a fresh Label taken from the message template's ViewCell. For
            // ["a", "b"], the container ends with two labels in that order.
            foreach (string message in messages)
            {
                var view = templatedTextElement.CreateContent() as ViewCell;
                var messageText = view.View as Label;
                messageText.Text = message;
                container.Children.Add(messageText);
            }
            container.IsVisible = true;
        }

        public Button SetRightButton(Page parent, string text, System.Windows.Input.ICommand command)
        {
            return SetButton(RightButton(parent), parent, text, command);
        }

        public Button SetLeftButton(Page parent, string text, System.Windows.Input.ICommand command)
        {
            return SetButton(LeftButton(parent), parent, text, command);
        }

        protected Button SetButton(Button btn, Page parent, string text, System.Windows.Input.ICommand command)
        {
            InheritBindingContext(btn, parent);
            var divider = VerticalDividerLine(parent);
            InheritBindingContext(divider, parent);
            // Only null hides the button, so an empty string still shows a blank button. Both
            // buttons share one vertical divider, so hiding either one hides it, and a later call
            // with text does not show it again.
            if (text == null)
            {
                btn.IsVisible = false;
                divider.IsVisible = false;
            }
            else
            {
                btn.Text = text;
                btn.Command = command;
                btn.IsVisible = true;
            }

            // On iOS the button gets a flex grow of 1, so it takes a share of spare row space when
            // its parent is a FlexLayout.
            if (Device.RuntimePlatform == Device.iOS)
            {
                FlexLayout.SetGrow(btn, 1f);
            }

            return btn;
        }

        /// <summary>
        /// Copies the page's binding context only when the element exists, has no context of its
        /// own and the page has one. An existing context is never overwritten.
        /// </summary>
        void InheritBindingContext(
            VisualElement element,
            VisualElement parent)
        {
            if (element != null && element.BindingContext == null && parent.BindingContext != null)
            {
                element.BindingContext = parent.BindingContext;
            }
        }
    }
}
