// Stand-in for AndroidX (AppCompat, Core): the activity base of Forms' FormsAppCompatActivity and
// the Core helpers the code calls, over the stand-in Android.
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity
    {
        public AppCompatActivity()
        {
        }

        protected AppCompatActivity(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) =>
            activity.RequestPermissions(permissions, requestCode);
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);

        public static Drawable GetDrawable(Context context, int id) => context.GetDrawable(id);
    }
}

namespace AndroidX.Core.Graphics
{
    public enum BlendModeCompat
    {
        SrcIn = 5
    }

    public static class BlendModeColorFilterCompat
    {
        public static ColorFilter CreateBlendModeColorFilterCompat(int color, BlendModeCompat blendModeCompat) =>
            new BlendModeColorFilter(new Color(color), blendModeCompat);

        sealed class BlendModeColorFilter : ColorFilter
        {
            public BlendModeColorFilter(Color color, BlendModeCompat mode)
            {
                Color = color;
                Mode = mode;
            }

            public Color Color { get; }

            public BlendModeCompat Mode { get; }
        }
    }
}

namespace AndroidX.Core.Widget
{
    public static class TextViewCompat
    {
        public const int AutoSizeTextTypeNone = 0;
        public const int AutoSizeTextTypeUniform = 1;

        /// <summary>
        /// Only the type is recorded; unlike AndroidX, no text is resized here.
        /// </summary>
        public static void SetAutoSizeTextTypeWithDefaults(TextView textView, int autoSizeTextType) =>
            textView.AutoSizeTextType = autoSizeTextType;
    }

    public class NestedScrollView : Android.Widget.FrameLayout
    {
        public NestedScrollView(Context context)
            : base(context)
        {
        }
    }
}
