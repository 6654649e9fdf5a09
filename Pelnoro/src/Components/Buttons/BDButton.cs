/*
 * Defines a Xamarin.Forms button that keeps its FontFamily in step with its font attributes. The
 * constructor and the change callback of a separate FontAttributes bindable property both set the
 * attributes, then ask GetFontFamily for a matching family. It also adds a bindable auto-adjust
 * flag and a text alignment that the constructor moves from Start to Center.
 */
using Xamarin.Forms;

namespace Pelnoro.Components.Buttons
{
    public class BDButton : Button
    {
        /// <summary>
        /// Stores the flag that AutoAdjustFont reads and writes; it defaults to false.
        /// </summary>
        public static readonly BindableProperty HasAutoAdjustFont =
                       BindableProperty.Create(nameof(AutoAdjustFont), typeof(bool), typeof(BDButton), default(bool), propertyChanged: null, defaultValueCreator: null);
        public bool AutoAdjustFont
        {
            get { return (bool)GetValue(HasAutoAdjustFont); }
            set { SetValue(HasAutoAdjustFont, value); }
        }

        public static readonly BindableProperty TextAlignmentProperty =
                       BindableProperty.Create(nameof(TextAlignment), typeof(TextAlignment), typeof(BDButton), TextAlignment.Start, propertyChanged: null, defaultValueCreator: null);
        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        /// <summary>
        /// Setting this property, for example through a binding, runs UpdateFontAttributes with the
        /// old and new values, both cast to FontAttributes.
        /// </summary>
        public static BindableProperty FontAttributesProperty =
                     BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(BDButton), null,
                     propertyChanged: (bindable, oldV, newV) => ((BDButton)bindable).UpdateFontAttributes((FontAttributes)oldV, (FontAttributes)newV),
                     defaultValueCreator: null);

        public BDButton()
        {
            // Bold is set first so that GetFontFamily on the next line picks the family for bold
            // text.
            FontAttributes = FontAttributes.Bold;
            FontFamily = this.GetFontFamily(FontAttributes);
            TextAlignment = TextAlignment.Center;
        }

        /// <summary>
        /// Copies the new value onto the button's FontAttributes, then recomputes FontFamily from
        /// it; the old value is not used.
        /// </summary>
        void UpdateFontAttributes(FontAttributes oldAttr, FontAttributes newAttr)
        {
            FontAttributes = newAttr;
            FontFamily = this.GetFontFamily(FontAttributes);
        }
    }

}
