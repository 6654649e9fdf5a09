/*
 * TimePicker that shows its text bold while focused and with normal weight otherwise. The
 * constructor attaches the two focus handlers, and the finalizer detaches them.
 */
using System;
using Xamarin.Forms;

namespace Pelnoro.Components
{
    public class ExtendedTimePicker : TimePicker
    {
        public EventHandler OnCancel
        {
            get;
            set;
        }
        public ExtendedTimePicker() : base()
        {
            this.Focused += Handle_Focused;
            this.Unfocused += Handle_Unfocused;

            FontFamily = this.GetFontFamily(FontAttributes.None);
        }

        ~ExtendedTimePicker()
        {
            this.Focused -= Handle_Focused;
            this.Unfocused -= Handle_Unfocused;
        }

        private void Handle_Focused(object sender, FocusEventArgs e)
        {
            // Bold lasts only while the picker has focus, because Handle_Unfocused resets the
            // attributes to None.
            FontAttributes = FontAttributes.Bold;
        }

        private void Handle_Unfocused(object sender, FocusEventArgs e)
        {
            FontAttributes = FontAttributes.None;
        }
    }
}
