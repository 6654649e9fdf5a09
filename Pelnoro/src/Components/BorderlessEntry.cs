/*
 * Entry subclass whose FontFamily is recomputed from its bindable FontAttributes, so changing the
 * weight or style switches the font family; it also carries per-side padding values and a cursor
 * colour choice.
 */
namespace Pelnoro.Components
{
    using Xamarin.Forms;

    public class BorderlessEntry : Entry
    {
        /// <summary>
        /// Two-way by default with a None default; the change callback passes both old and new
        /// values to UpdateFontAttributes.
        /// </summary>
        public static BindableProperty FontAttributesProperty = BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(BorderlessEntry), FontAttributes.None, BindingMode.TwoWay, null, (bindable, oldV, newV) => ((BorderlessEntry)bindable).UpdateFontAttributes((FontAttributes)oldV, (FontAttributes)newV));

        public BorderlessEntry()
        {
            FontFamily = this.GetFontFamily(this.FontAttributes);
        }

        /// <summary>
        /// -1 is the default for each side.
        /// </summary>
        public int PaddingLeft { get; set; } = -1;
        public int PaddingTop { get; set; } = -1;
        public int PaddingRight { get; set; } = -1;
        public int PaddingBottom { get; set; } = -1;

        public FontAttributes FontAttributes
        {
            get => (FontAttributes)GetValue(FontAttributesProperty);
            set => SetValue(FontAttributesProperty, value);
        }

        public EntryCursorColor CursorColor { get; set; }

        public enum EntryCursorColor
        {
           Magenta
        }

        private void UpdateFontAttributes(FontAttributes oldAttr, FontAttributes newAttr)
        {
            // Equal values skip the work; otherwise the property is set again and FontFamily is
            // recomputed to match.
            if (oldAttr != newAttr)
            {
                FontAttributes = newAttr;
                FontFamily = this.GetFontFamily(this.FontAttributes);
            }
        }

    }
}
