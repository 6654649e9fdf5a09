/*
 * A Button with bindable MinWidth and MinHeight, a horizontal text alignment that defaults to
 * Center, and an AutoAdjustFont flag. OnMeasure lets the base button measure itself first. It then
 * raises the requested width or height to MinWidth or MinHeight when either is larger. The minimum
 * part of the measurement is left as the base computed it.
 */
using Xamarin.Forms;

namespace Pelnoro.Components
{
    public class BDNativeButton : Button
    {
        /// <summary>
        /// SetMinWidth 當顯示最低寬度
        /// </summary>
        public static BindableProperty MinWidthProperty = BindableProperty.Create(
            propertyName: nameof(MinWidth),
            returnType: typeof(double),
            declaringType: typeof(BDNativeButton),
            defaultValue: 0D);

        public double MinWidth
        {
            get { return (double)GetValue(MinWidthProperty); }
            set { SetValue(MinWidthProperty, value); }
        }

        /// <summary>
        /// This has the same default of 0 as MinWidth, so a button that sets neither minimum
        /// measures as a plain Button would.
        /// </summary>
        public static BindableProperty MinHeightProperty =
            BindableProperty.Create(
                propertyName: "MinHeight",
                returnType: typeof(double),
                declaringType: typeof(BDNativeButton),
                defaultValue: 0D);

        public double MinHeight
        {
            get { return (double)GetValue(MinHeightProperty); }
            set { SetValue(MinHeightProperty, value); }
        }

        public static BindableProperty HorizontalTextAlignmentProperty =
            BindableProperty.Create(
                propertyName: nameof(HorizontalTextAlignment),
                returnType: typeof(TextAlignment),
                declaringType: typeof(BDNativeButton),
                // 跟 Label 的預設值的不一樣
                defaultValue: TextAlignment.Center);

        public TextAlignment HorizontalTextAlignment
        {
            get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }

        public static BindableProperty AutoAdjustFontProperty =
            BindableProperty.Create(
                propertyName: nameof(AutoAdjustFont),
                returnType: typeof(bool),
                declaringType: typeof(BDNativeButton),
                defaultValue: false);

        public bool AutoAdjustFont
        {
            get { return (bool)GetValue(AutoAdjustFontProperty); }
            set { SetValue(AutoAdjustFontProperty, value); }
        }

        public BDNativeButton()
        {

        }

        /// <summary>
        /// Each dimension is raised on its own. A base request of 40×20 with MinWidth 88 and
        /// MinHeight 0 becomes 88×20. With both minimums at their default of 0, a non-negative
        /// request passes through unchanged.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var baseMeasure = base.OnMeasure(widthConstraint, heightConstraint);

            bool resultChanged = false;
            double width = baseMeasure.Request.Width;
            double height = baseMeasure.Request.Height;

            if (baseMeasure.Request.Width < this.MinWidth)
            {
                width = this.MinWidth;
                resultChanged = true;
            }

            if (baseMeasure.Request.Height < this.MinHeight)
            {
                height = this.MinHeight;
                resultChanged = true;
            }

            if (resultChanged)
            {
                // The request is replaced only when a minimum applied; otherwise the base
                // SizeRequest is returned as it is.
                baseMeasure.Request = new Size(width, height);
            }

            return baseMeasure;
        }
    }
}
