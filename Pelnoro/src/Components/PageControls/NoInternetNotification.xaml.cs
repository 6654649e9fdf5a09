/*
 * Dismissible banner view that shows a message. Setting the bindable Text property copies the
 * value into the Message label, the constructor sets the top padding by phone type, and clicking
 * the close button forwards to an optional callback.
 */
using System;
using LANBEREX.IDM.Mobile.Enums;
using Pelnoro.Utils;
using Xamarin.Forms;

namespace Pelnoro.Components.PageControls
{
    public partial class NoInternetNotification : ContentView
    {
        public delegate void PressedCallback(object value);
        public PressedCallback OnClosedCallback;

        /// <summary>
        /// Each change of Text runs UpdateText with the old and new values.
        /// </summary>
        public static BindableProperty TextProperty = BindableProperty.Create(propertyName: "Text",
            returnType: typeof(string),
            declaringType: typeof(NoInternetNotification),
            defaultValue: null,
            propertyChanged: (bindable, oldV, newV) =>
            {
                ((NoInternetNotification)bindable).UpdateText((string)oldV, (string)newV);
            });
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        void UpdateText(string oldV, string newV)
        {
            Message.Text = Text = newV;
        }

        public NoInternetNotification()
        {
            InitializeComponent();

            closeBtn.Clicked += OnClosed;

			// Notch-type iPhones get 44 units of top padding, and every other phone type gets 20.
			if (DeviceUtils.GetPhoneType() == PhoneType.IPHONE_NOTCH)
			{
				MainContainer.Padding = new Thickness(0, 44, 0, 0);
			}
			else
			{
				MainContainer.Padding = new Thickness(0, 20, 0, 0);
			}
		}

		protected void OnClosed(object value, EventArgs args)
        {
            // The callback receives the sender, which is the close button. Nothing happens when no
            // callback is assigned.
            OnClosedCallback?.Invoke(value);
        }
    }
}
