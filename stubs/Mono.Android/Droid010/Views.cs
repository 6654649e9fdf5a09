// Stand-in for more of Mono.Android's views and widgets (Android.Views, Android.Widget,
// Android.Text, Android.Graphics, Android.Util), of AndroidX.Core and of Xamarin.Forms'
// Android renderers: views keep what the code sets and nothing is drawn; a TextView measures its
// text with fixed font metrics (average glyph 0.55 em, line 1.17 em) so text sizes can be asked.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;

namespace Android.Views
{
    public partial class View
    {
        int _measuredWidth;
        int _measuredHeight;

        public Android.Content.Res.Resources Resources => Android.Content.Res.Resources.System;
        public Drawable Background { get; set; }
        public Android.Content.Res.ColorStateList BackgroundTintList { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public int MeasuredWidth => _measuredWidth;
        public int MeasuredHeight => _measuredHeight;

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

        public void SetBackground(Drawable background) => Background = background;

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var (w, h) = OnMeasure(widthMeasureSpec, heightMeasureSpec);
            _measuredWidth = MeasureSpec.Resolve(w, widthMeasureSpec);
            _measuredHeight = MeasureSpec.Resolve(h, heightMeasureSpec);
        }

        protected virtual (int Width, int Height) OnMeasure(int widthMeasureSpec, int heightMeasureSpec) =>
            (PaddingLeft + PaddingRight, PaddingTop + PaddingBottom);

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        public static class MeasureSpec
        {
            const int ModeMask = unchecked((int)0xC0000000);

            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | (int)mode;

            public static int GetSize(int measureSpec) => measureSpec & ~ModeMask;

            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & ModeMask);

            internal static int Resolve(int desired, int spec) => GetMode(spec) switch
            {
                MeasureSpecMode.Exactly => GetSize(spec),
                MeasureSpecMode.AtMost => Math.Min(desired, GetSize(spec)),
                _ => desired
            };
        }
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1073741824,
        AtMost = unchecked((int)0x80000000)
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        Center = 17,
        Start = 8388611,
        End = 8388613
    }

    public enum TextAlignment
    {
        Inherit = 0,
        Gravity = 1,
        TextStart = 2,
        TextEnd = 3,
        Center = 4,
        ViewStart = 5,
        ViewEnd = 6
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
    }

    public sealed class Window : Java.Lang.Object
    {
        public Color StatusBarColor { get; private set; }

        public void SetStatusBarColor(Color color) => StatusBarColor = color;
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public TextView(Context context)
            : base(context)
        {
        }

        public string Text { get; set; } = string.Empty;
        public float TextSize { get; set; } = 14 * 2.625f;
        public Typeface Typeface { get; set; } = Typeface.Default;
        public Android.Views.GravityFlags Gravity { get; set; } = Android.Views.GravityFlags.Start;
        public TextUtils.TruncateAt Ellipsize { get; set; }
        public bool SingleLine { get; private set; }
        public int CursorDrawableRes { get; private set; }

        public void SetText(string text, BufferType type) => Text = text ?? string.Empty;

        public void SetTextSize(Android.Util.ComplexUnitType unit, float size) =>
            TextSize = unit == Android.Util.ComplexUnitType.Px ? size : size * new Android.Util.DisplayMetrics().Density;

        public void SetSingleLine(bool singleLine) => SingleLine = singleLine;

        public void SetTextCursorDrawable(int drawable) => CursorDrawableRes = drawable;

        /// <summary>Lays the words out in lines no wider than an AtMost or Exactly width.</summary>
        protected override (int Width, int Height) OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var glyph = TextSize * 0.55;
            var lineHeight = TextSize * 1.17;
            var limit = Android.Views.View.MeasureSpec.GetMode(widthMeasureSpec) == Android.Views.MeasureSpecMode.Unspecified || SingleLine
                ? double.MaxValue
                : Android.Views.View.MeasureSpec.GetSize(widthMeasureSpec) - PaddingLeft - PaddingRight;
            double widest = 0;
            var lines = 0;
            foreach (var paragraph in Text.Split('\n'))
            {
                double line = 0;
                lines++;
                foreach (var word in paragraph.Split(' '))
                {
                    var w = (line > 0 ? word.Length + 1 : word.Length) * glyph;
                    if (line > 0 && line + w > limit)
                    {
                        lines++;
                        widest = Math.Max(widest, line);
                        line = word.Length * glyph;
                    }
                    else
                    {
                        line += w;
                    }
                }
                widest = Math.Max(widest, line);
            }
            return ((int)Math.Ceiling(widest) + PaddingLeft + PaddingRight, (int)Math.Ceiling(lines * lineHeight) + PaddingTop + PaddingBottom);
        }

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2
        }
    }

    public class EditText : TextView
    {
        IInputFilter[] _filters = new IInputFilter[0];

        public EditText(Context context)
            : base(context)
        {
        }

        public InputTypes InputType { get; set; } = InputTypes.ClassText;
        public IKeyListener KeyListener { get; set; }

        public void SetFilters(IInputFilter[] filters) => _filters = filters;

        public IInputFilter[] GetFilters() => _filters;
    }

    public class Button : TextView
    {
        public Button(Context context)
            : base(context)
        {
        }

        public event EventHandler Click;

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }
    }

    public class CompoundButton : Button
    {
        bool _checked;
        IOnCheckedChangeListener _listener;

        public CompoundButton(Context context)
            : base(context)
        {
        }

        public Drawable ButtonDrawable { get; private set; }

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                _listener?.OnCheckedChanged(this, value);
            }
        }

        public void SetButtonDrawable(Drawable drawable) => ButtonDrawable = drawable;

        public void SetOnCheckedChangeListener(IOnCheckedChangeListener listener) => _listener = listener;

        public interface IOnCheckedChangeListener : IJavaObject
        {
            void OnCheckedChanged(CompoundButton buttonView, bool isChecked);
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context)
            : base(context)
        {
        }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        NumberFlagSigned = 4096,
        NumberFlagDecimal = 8192,
        TextFlagAutoCorrect = 32768,
        TextFlagAutoComplete = 65536,
        TextFlagNoSuggestions = 524288
    }

    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public interface IInputFilter : IJavaObject
    {
        Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    public static class TextUtils
    {
        public enum TruncateAt
        {
            Start = 0,
            Middle = 1,
            End = 2,
            Marquee = 3
        }
    }
}

namespace Android.Text.Method
{
    public interface IKeyListener : IJavaObject
    {
        InputTypes InputType { get; }
    }

    /// <summary>A key listener that lets only its accepted characters through.</summary>
    public abstract class NumberKeyListener : Java.Lang.Object, IKeyListener, IInputFilter
    {
        public abstract InputTypes InputType { get; }

        protected abstract char[] GetAcceptedChars();

        public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            var accepted = GetAcceptedChars();
            var text = new string(source.Skip(start).Take(end - start).ToArray());
            return text.All(accepted.Contains) ? null : new Java.Lang.String(new string(text.Where(accepted.Contains).ToArray()));
        }
    }

    public class DigitsKeyListener : NumberKeyListener
    {
        readonly bool _sign;
        readonly bool _decimal;

        DigitsKeyListener(bool sign, bool @decimal)
        {
            _sign = sign;
            _decimal = @decimal;
        }

        public static DigitsKeyListener GetInstance(bool sign, bool @decimal) => new DigitsKeyListener(sign, @decimal);

        public override InputTypes InputType =>
            InputTypes.ClassNumber | (_sign ? InputTypes.NumberFlagSigned : 0) | (_decimal ? InputTypes.NumberFlagDecimal : 0);

        protected override char[] GetAcceptedChars() =>
            "0123456789".Concat(_sign ? "-+" : "").Concat(_decimal ? "." : "").ToArray();
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        readonly int _argb;

        public Color(int argb)
        {
            _argb = argb;
        }

        public Color(int r, int g, int b)
            : this(unchecked((int)0xFF000000) | (r & 255) << 16 | (g & 255) << 8 | (b & 255))
        {
        }

        public static Color Transparent => new Color(0);

        public static Color Argb(int alpha, int red, int green, int blue) =>
            new Color((alpha & 255) << 24 | (red & 255) << 16 | (green & 255) << 8 | (blue & 255));

        public int ToArgb() => _argb;

        public static implicit operator int(Color color) => color._argb;
    }

    public sealed class PorterDuff : Java.Lang.Object
    {
        public enum Mode
        {
            Clear = 0,
            Src = 1,
            SrcIn = 5,
            SrcAtop = 9,
            Multiply = 13
        }
    }

    public class ColorFilter : Java.Lang.Object
    {
    }

    public sealed class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode)
        {
            Color = color;
            Mode = mode;
        }

        public Color Color { get; }
        public PorterDuff.Mode Mode { get; }
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2
    }

    public sealed class Typeface : Java.Lang.Object
    {
        Typeface(string familyName, TypefaceStyle style)
        {
            FamilyName = familyName;
            Style = style;
        }

        public static Typeface Default { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);

        public string FamilyName { get; }
        public TypefaceStyle Style { get; }

        public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface(familyName, style);
    }
}

namespace Android.Graphics.Fonts
{
}

namespace Android.Graphics.Drawables
{
    /// <summary>A drawable resource (by id) or a colour; it keeps the colour filter set on it.</summary>
    public class Drawable : Java.Lang.Object
    {
        public Drawable(int resourceId)
        {
            ResourceId = resourceId;
        }

        protected Drawable()
        {
        }

        public int ResourceId { get; }
        public ColorFilter ColorFilter { get; private set; }

        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);

        public void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;
    }

    public sealed class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    public sealed class LayerDrawable : Drawable
    {
        public LayerDrawable(Drawable[] layers)
        {
            Layers = layers;
        }

        public Drawable[] Layers { get; }
    }

    public sealed class Icon : Java.Lang.Object
    {
        Icon(int resId)
        {
            ResId = resId;
        }

        public int ResId { get; }

        public static Icon CreateWithResource(Context context, int resId) => new Icon(resId);
    }
}

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2
    }

    public class TypedValue : Java.Lang.Object
    {
        public int ResourceId { get; set; }
    }

    /// <summary>The headless phone's screen: 1080x1920 pixels at 420 dpi (density 2.625).</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public float Density { get; set; } = 2.625f;
        public float Xdpi { get; set; } = 420f;
        public float Ydpi { get; set; } = 420f;
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string Bluetooth = "android.permission.BLUETOOTH";
            public const string BluetoothAdmin = "android.permission.BLUETOOTH_ADMIN";
            public const string Camera = "android.permission.CAMERA";
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
            public const string RecordAudio = "android.permission.RECORD_AUDIO";
        }
    }
}

namespace Java.Util
{
    /// <summary>java.util.Locale over a .NET culture name.</summary>
    public sealed class Locale : Java.Lang.Object, Java.IO.ISerializable
    {
        static Locale _default;

        public Locale(string language, string country = "")
        {
            Language = language ?? string.Empty;
            Country = country ?? string.Empty;
        }

        /// <summary>The device's language: the current .NET culture until SetDefault.</summary>
        public static Locale Default
        {
            get
            {
                if (_default != null)
                    return _default;
                var culture = CultureInfo.CurrentCulture;
                var parts = culture.Name.Split('-');
                return new Locale(culture.TwoLetterISOLanguageName, parts.Length > 1 ? parts[parts.Length - 1] : "");
            }
        }

        public string Language { get; }
        public string Country { get; }

        public static void SetDefault(Locale locale) => _default = locale;

        public string ToLanguageTag() => Country.Length > 0 ? Language + "-" + Country : Language;

        public override string ToString() => Country.Length > 0 ? Language + "_" + Country : Language;
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);

        public static Drawable GetDrawable(Context context, int id) => context.GetDrawable(id);
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) =>
            activity.RequestPermissions(permissions, requestCode);
    }
}

namespace AndroidX.Core.Widget
{
    public static class TextViewCompat
    {
        public const int AutoSizeTextTypeUniform = 1;

        public static void SetAutoSizeTextTypeWithDefaults(Android.Widget.TextView textView, int autoSizeTextType)
        {
        }
    }

    public class NestedScrollView : Android.Views.ViewGroup
    {
        public NestedScrollView(Context context)
            : base(context)
        {
        }
    }
}

namespace AndroidX.Core.Graphics
{
    public enum BlendModeCompat
    {
        SrcIn = 6,
        SrcAtop = 10
    }

    public static class BlendModeColorFilterCompat
    {
        public static ColorFilter CreateBlendModeColorFilterCompat(int color, BlendModeCompat blendMode) =>
            new PorterDuffColorFilter(new Color(color), blendMode == BlendModeCompat.SrcIn ? PorterDuff.Mode.SrcIn : PorterDuff.Mode.SrcAtop);
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Xamarin.Forms.Color self) =>
            global::Android.Graphics.Color.Argb((int)(self.A * 255), (int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255));
    }

    public class VisualElementChangedEventArgs : ElementChangedEventArgs<VisualElement>
    {
        public VisualElementChangedEventArgs(VisualElement oldElement, VisualElement newElement)
            : base(oldElement, newElement)
        {
        }
    }

    public class FormsEditTextBase : global::Android.Widget.EditText
    {
        public FormsEditTextBase(Context context)
            : base(context)
        {
        }
    }

    public class FormsEditText : FormsEditTextBase
    {
        public FormsEditText(Context context)
            : base(context)
        {
        }
    }

    /// <summary>A renderer that makes its native control when it first gets an element.</summary>
    public abstract class NativeControlRenderer<TView, TNativeView> : ViewRenderer<TView, TNativeView>
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected NativeControlRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
                SetNativeControl(CreateNativeControl());
        }
    }

    public abstract class EntryRendererBase<TControl> : NativeControlRenderer<Entry, TControl> where TControl : global::Android.Widget.EditText
    {
        protected EntryRendererBase(Context context)
            : base(context)
        {
        }

        protected virtual NumberKeyListener GetDigitsKeyListener(InputTypes inputTypes) =>
            DigitsKeyListener.GetInstance((inputTypes & InputTypes.NumberFlagSigned) != 0, (inputTypes & InputTypes.NumberFlagDecimal) != 0);
    }

    public class EntryRenderer : EntryRendererBase<FormsEditText>
    {
        public EntryRenderer(Context context)
            : base(context)
        {
        }

        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);
    }

    public class EditorRenderer : NativeControlRenderer<Editor, FormsEditText>
    {
        public EditorRenderer(Context context)
            : base(context)
        {
        }

        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);
    }

    public class PickerRenderer : NativeControlRenderer<Picker, global::Android.Widget.EditText>
    {
        public PickerRenderer(Context context)
            : base(context)
        {
        }

        protected override global::Android.Widget.EditText CreateNativeControl() => new global::Android.Widget.EditText(Context);
    }

    public class ButtonRenderer : NativeControlRenderer<Button, global::Android.Widget.Button>
    {
        public ButtonRenderer(Context context)
            : base(context)
        {
        }

        protected override global::Android.Widget.Button CreateNativeControl() => new global::Android.Widget.Button(Context);
    }

    public class ScrollViewRenderer : AndroidX.Core.Widget.NestedScrollView, IVisualElementRenderer
    {
        public ScrollViewRenderer(Context context)
            : base(context)
        {
        }

        public VisualElement Element { get; private set; }

        public global::Android.Views.View View => this;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            Element = element;
            OnElementChanged(new VisualElementChangedEventArgs(oldElement, element));
        }

        protected virtual void OnElementChanged(VisualElementChangedEventArgs e)
        {
        }
    }
}
