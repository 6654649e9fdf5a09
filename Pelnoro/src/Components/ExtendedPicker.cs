/*
 * Picker whose text color comes from the DefaultTextColor application resource. Its TextAlign is
 * set from the bindable TextAlignProperty through a change callback, and the bindable value
 * defaults to Start.
 */
using System;
using Xamarin.Forms;

namespace Pelnoro.Components
{
    public class ExtendedPicker : Picker
    {
        public static BindableProperty TextAlignProperty = BindableProperty.Create("TextAlign", typeof(LayoutAlignment), typeof(ExtendedPicker), LayoutAlignment.Start, BindingMode.OneWay, null, UpdateTextAlign);

        public ExtendedPicker() : base()
        {
            this.TextColor = (Color)Xamarin.Forms.Application.Current.Resources["DefaultTextColor"];
        }

        public LayoutAlignment TextAlign
        {
            get; set;
        }


        /// <summary>
        /// When the bound alignment changes, the new value is copied into the plain TextAlign
        /// property, whose getter does not read the bindable store.
        /// </summary>
        static void UpdateTextAlign(BindableObject bindable, object oldAlign, object newAlign)
        {
            var oldText = (LayoutAlignment)oldAlign;
            var newText = (LayoutAlignment)newAlign;
            if (!oldText.Equals(newText))
            {
                var self = (ExtendedPicker)bindable;
                self.TextAlign = newText;
            }
        }
    }
}
