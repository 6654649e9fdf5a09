/*
 * A Label whose FontFamily comes from GetFontFamily, using its FontAttributes and, when a subclass
 * passes one, a FontFamilyType. The family is chosen at construction and chosen again by a change
 * callback whenever FontAttributes takes a different value. It also holds an AutoAdjustFont flag
 * as a bindable property.
 */
using Xamarin.Forms;

namespace Pelnoro.Components
{
    public class BDLabel : Label
    {
        public static readonly BindableProperty HasAutoAdjustFont = BindableProperty.Create(
            propertyName: nameof(AutoAdjustFont),
            returnType: typeof(bool),
            declaringType: typeof(BDLabel),
            defaultValue: false);

        public bool AutoAdjustFont
        {
            get { return (bool)GetValue(HasAutoAdjustFont); }
            set { SetValue(HasAutoAdjustFont, value); }
        }

        public static BindableProperty FontAttributesProperty = BindableProperty.Create(
            propertyName: nameof(FontAttributes),
            returnType: typeof(FontAttributes),
            declaringType: typeof(BDLabel),
            defaultValue: FontAttributes.None,
            propertyChanged: UpdateFontAttributes);
        public FontAttributes FontAttributes
        {
            get { return (FontAttributes)GetValue(FontAttributesProperty); }
            set { SetValue(FontAttributesProperty, value); }
        }

        /// <summary>
        /// Set only by the protected constructor, so a label made with the parameterless
        /// constructor keeps the type's default value here.
        /// </summary>
        readonly FontFamilyType fontFamily;
        public BDLabel()
        {
            FontFamily = this.GetFontFamily(FontAttributes);
        }
        protected BDLabel(FontFamilyType fontFamily)
        {
            this.fontFamily = fontFamily;
            FontFamily = this.GetFontFamily(FontAttributes, fontFamily);
        }

        /// <summary>
        /// Runs when FontAttributes takes a new value and recomputes the family from the stored
        /// fontFamily, so a Fieldwork label set to Bold passes (Bold, Fieldwork) to GetFontFamily.
        /// </summary>
        static async void UpdateFontAttributes(BindableObject bindable, object oldValue, object newValue)
        {
            if((FontAttributes)oldValue != (FontAttributes)newValue)
            {
                var viewModel = (BDLabel)bindable;
                viewModel.FontAttributes = (FontAttributes)newValue;
                viewModel.FontFamily = viewModel.GetFontFamily(viewModel.FontAttributes, viewModel.fontFamily);
            }
        }
    }
}
