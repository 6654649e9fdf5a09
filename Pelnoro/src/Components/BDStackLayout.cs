/*
 * A StackLayout with bindable MinWidth and MinHeight that act as lower bounds on its measured
 * size. After the base layout measures its children, OnMeasure raises the requested width or
 * height to these minimums when the content would come out smaller. Larger requests are left
 * alone.
 */
using Xamarin.Forms;

namespace Pelnoro.Components
{
    public class BDStackLayout : StackLayout
    {
        public BDStackLayout()
        {
        }

        /// <summary>
        /// This defaults to 0, so by default the layout requests whatever its children need.
        /// </summary>
        public static BindableProperty MinWidthProperty = BindableProperty.Create(
            propertyName: nameof(MinWidth),
            returnType: typeof(double),
            declaringType: typeof(BDStackLayout),
            defaultValue: 0D);

        public double MinWidth
        {
            get { return (double)GetValue(MinWidthProperty); }
            set { SetValue(MinWidthProperty, value); }
        }

        public static BindableProperty MinHeightProperty =
            BindableProperty.Create(
                propertyName: "MinHeight",
                returnType: typeof(double),
                declaringType: typeof(BDStackLayout),
                defaultValue: 0D);

        public double MinHeight
        {
            get { return (double)GetValue(MinHeightProperty); }
            set { SetValue(MinHeightProperty, value); }
        }

        /// <summary>
        /// For example, children that stack to 120×30 with MinHeight 44 give a request of 120×44.
        /// The Minimum size from the base measure is not touched.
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
                baseMeasure.Request = new Size(width, height);
            }

            return baseMeasure;
        }
    }
}
