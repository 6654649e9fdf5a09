// Stand-in for Mono.Android's Android.Widget, Android.Text and Android.Text.Method: text views keep
// what is set on them and measure their text with plain metrics (no font rendering here).
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;

namespace Android.Text
{
    /// <summary>
    /// Text views keep what is set on them. TextView turns sp or dip into pixels through the shared
    /// density, and its OnMeasure wraps words by counting characters rather than by measuring a
    /// font.
    /// </summary>
    [Flags]
    public enum InputTypes
    {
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
            Start,
            Middle,
            End,
            Marquee
        }
    }
}

namespace Android.Text.Method
{
    public interface IKeyListener : IJavaObject
    {
        InputTypes InputType { get; }
    }

    public abstract class NumberKeyListener : Java.Lang.Object, IKeyListener
    {
        public abstract InputTypes InputType { get; }

        protected abstract char[] GetAcceptedChars();
    }

    public class DigitsKeyListener : NumberKeyListener
    {
        readonly bool _sign;
        readonly bool _decimal;

        public DigitsKeyListener(bool sign, bool @decimal)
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

namespace Android.Widget
{
    public class TextView : View
    {
        public enum BufferType
        {
            Normal,
            Spannable,
            Editable
        }

        float _textSize;

        public TextView(Context context)
            : base(context)
        {
            SetTextSize(ComplexUnitType.Sp, 14);
        }

        public string Text { get; set; } = string.Empty;

        public Typeface Typeface { get; set; } = Typeface.Default;

        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;

        public TextUtils.TruncateAt? Ellipsize { get; set; }

        public bool SingleLine { get; private set; }

        public int TextCursorDrawable { get; private set; }

        internal int AutoSizeTextType { get; set; }

        /// <summary>In pixels; setting it takes scaled pixels (sp), as on Android.</summary>
        public float TextSize
        {
            get => _textSize;
            set => SetTextSize(ComplexUnitType.Sp, value);
        }

        public void SetText(string text, BufferType type) => Text = text ?? string.Empty;

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            var metrics = Resources;
            _textSize = unit switch
            {
                ComplexUnitType.Px => size,
                ComplexUnitType.Dip => size * Android.Content.Res.Resources.Density,
                _ => size * Android.Content.Res.Resources.Density * metrics.Configuration.FontScale
            };
        }

        public void SetSingleLine(bool singleLine) => SingleLine = singleLine;

        public void SetTextCursorDrawable(int drawable) => TextCursorDrawable = drawable;

        /// <summary>
        /// Plain text metrics: a glyph is half the text size wide, a line 1.2 times as high; words
        /// wrap at the width allowed.
        /// </summary>
        internal override (int Width, int Height) OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var glyph = _textSize / 2;
            var space = MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Unspecified || SingleLine
                ? float.MaxValue
                : Math.Max(glyph, MeasureSpec.GetSize(widthMeasureSpec) - PaddingLeft - PaddingRight);
            // Example: a text size of 28 gives 14-pixel glyphs. "ab cd" under an Exactly width
            // spec of 50 wraps to two lines, and OnMeasure returns 28 by ceil(2*28*1.2)=68.
            // Measure then widens the 28 to 50.
            float widest = 0, line = 0;
            var lines = 1;
            foreach (var word in Text.Split(' '))
            {
                var width = word.Length * glyph;
                var next = line == 0 ? width : line + glyph + width;
                if (next > space && line > 0)
                {
                    lines++;
                    next = width;
                }
                line = next;
                widest = Math.Max(widest, line);
            }
            return ((int)Math.Ceiling(widest) + PaddingLeft + PaddingRight,
                (int)Math.Ceiling(lines * _textSize * 1.2f) + PaddingTop + PaddingBottom);
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context)
            : base(context)
        {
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

    public partial class Button : TextView
    {
        public Button(Context context)
            : base(context)
        {
        }
    }

    public class CompoundButton : Button
    {
        public interface IOnCheckedChangeListener : IJavaObject
        {
            void OnCheckedChanged(CompoundButton buttonView, bool isChecked);
        }

        bool _checked;
        IOnCheckedChangeListener _listener;

        public CompoundButton(Context context)
            : base(context)
        {
        }

        /// <summary>A change is reported to the listener.</summary>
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

        public Drawable ButtonDrawable { get; private set; }

        public void SetButtonDrawable(Drawable drawable) => ButtonDrawable = drawable;

        public void SetOnCheckedChangeListener(IOnCheckedChangeListener listener) => _listener = listener;
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context)
            : base(context)
        {
        }
    }
}
