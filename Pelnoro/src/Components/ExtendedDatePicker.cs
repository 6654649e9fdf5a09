/*
 * Date picker whose text alignment is bindable and defaults to End, and whose color and font
 * family come from app resources. Its text turns bold while focused and returns to regular when
 * focus leaves.
 */
using LANBEREX.Common.Mobile.Core;
using Xamarin.Forms;
namespace Pelnoro.Components
{
    public class ExtendedDatePicker : DatePicker
    {

        public static BindableProperty TextAlignmentProperty = BindableProperty.Create(propertyName: nameof(TextAlignment), returnType: typeof(TextAlignment),
            declaringType: typeof(ExtendedDatePicker), propertyChanged: (bindable, oldV, newV) => ((ExtendedDatePicker)bindable).UpdateTextAlignment((TextAlignment)oldV, (TextAlignment)newV));
        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        /// <summary>
        /// Called after the new value is already stored, so TextAlignment normally equals newAttr
        /// and the assignment is skipped, avoiding a repeated SetValue.
        /// </summary>
        private void UpdateTextAlignment(TextAlignment oldAttr, TextAlignment newAttr)
        {
            if (TextAlignment != newAttr)
                TextAlignment = newAttr;
        }

        public ExtendedDatePicker()
        {
            // Create is given no default value, so the constructor sets End explicitly.
            TextAlignment = TextAlignment.End;
            Focused += Handle_Focused;
            Unfocused += Handle_Unfocused;

            TextColor = (Color)Application.Current.Resources["DefaultTextColor"];
            FontFamily = this.GetFontFamily(FontAttributes.None);
        }

        void Handle_Focused(object sender, FocusEventArgs e)
        {
            FontAttributes = FontAttributes.Bold;

        }

        void Handle_Unfocused(object sender, FocusEventArgs e)
        {
            FontAttributes = FontAttributes.None;

        }


    }
}
