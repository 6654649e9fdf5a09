/*
 * Extends Frame with bindable shadow and border settings that bindings and styles can set. Each
 * CLR property only reads and writes its BindableProperty, so every value lives in the bindable
 * store. Only BorderSize has a change callback, which passes the old and new sizes to
 * UpdateBorderSize.
 */
using Xamarin.Forms;

namespace Pelnoro.Components
{
    public class AdvancedFrame : Frame
    {
        /// <summary>
        /// The shadow settings default to off, a radius of -1 and a dark grey color, and each binds
        /// TwoWay by default.
        /// </summary>
        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create("HasShadow", typeof(bool), typeof(AdvancedFrame), false, BindingMode.TwoWay);

        public static readonly BindableProperty ShadowRadiusProperty = BindableProperty.Create("ShadowRadius", typeof(float), typeof(AdvancedFrame), -1.0f, BindingMode.TwoWay);

        public static readonly BindableProperty ShadowColorProperty = BindableProperty.Create("ShadowColor", typeof(Color), typeof(AdvancedFrame), Color.FromHex("#333333"), BindingMode.TwoWay);

        /// <summary>
        /// Forms runs this callback only when the stored value actually changes. It casts the old
        /// and new values back to double before forwarding them.
        /// </summary>
        public static BindableProperty BorderSizeProperty = BindableProperty.Create("BorderSize", typeof(double), typeof(AdvancedFrame), -1.0, BindingMode.OneWay,null, (bindable, oldV, newV) =>
        {
            ((AdvancedFrame)bindable).UpdateBorderSize((double)oldV, (double)newV);

        });
        
        public bool HasShadow
        {
            get => (bool)GetValue(HasShadowProperty);
            set => SetValue(HasShadowProperty, value);
        }

        public Color ShadowColor
        {
            get => (Color)GetValue(ShadowColorProperty);
            set => SetValue(ShadowColorProperty, value);
        }
        public float ShadowRadius
        {
            get => (float)GetValue(ShadowRadiusProperty);
            set => SetValue(ShadowRadiusProperty, value);
        }

        public double BorderSize
        {
            get => (double)GetValue(BorderSizeProperty);
            set => SetValue(BorderSizeProperty, value);
        }

        public AdvancedFrame() : base()
        {
        }

        protected void UpdateBorderSize(double oldV, double newV)
        {

        }
    }
}
