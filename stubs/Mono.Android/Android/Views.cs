// Stand-in for Mono.Android's Android.Views and Android.Webkit: views hold the state the code sets;
// nothing is drawn, and a WebView keeps the page it was given (no HTML engine here).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Views
{
    /// <summary>
    /// Views and the WebView keep whatever state the calling code sets and draw nothing. Measure
    /// runs the virtual OnMeasure and then resolves its size against the specs. A WebView load
    /// posts its page-finished callback to the main loop.
    /// </summary>
    [Flags]
    public enum GravityFlags
    {
        CenterVertical = 16,
        Center = 17,
        Top = 48,
        Start = 8388611,
        End = 8388613
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1073741824,
        AtMost = -2147483648
    }

    public enum TextAlignment
    {

        Inherit = 0,

        Gravity = 1,

        Center = 4
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
    }

    public sealed class Window : Java.Lang.Object
    {
        public Android.Graphics.Color StatusBarColor { get; private set; }

        public void SetStatusBarColor(Android.Graphics.Color color) => StatusBarColor = color;
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        protected View(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public Context Context { get; }

        public Android.Content.Res.Resources Resources => Context?.Resources ?? Android.Content.Res.Resources.Shared;

        public bool VerticalScrollBarEnabled { get; set; } = true;

        public bool HorizontalScrollBarEnabled { get; set; } = true;

        public Java.Lang.Object Tag { get; set; }

        public bool Focusable { get; set; } = true;

        public bool FocusableInTouchMode { get; set; } = true;

        public Android.Graphics.Drawables.Drawable Background { get; set; }

        public Android.Content.Res.ColorStateList BackgroundTintList { get; set; }

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public int MeasuredWidth { get; private set; }

        public int MeasuredHeight { get; private set; }

        public void SetBackground(Android.Graphics.Drawables.Drawable background) => Background = background;

        public void SetBackgroundColor(Android.Graphics.Color color) => Background = new Android.Graphics.Drawables.ColorDrawable(color);

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        /// <summary>Measures the view within the specs (MeasureSpec); the size comes from OnMeasure.</summary>
        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var (width, height) = OnMeasure(widthMeasureSpec, heightMeasureSpec);
            // Android's View.measure keeps whatever onMeasure sets, but here every result is
            // clamped by its spec. Under AtMost, Android's default for a plain view gives the full
            // spec size, while this gives the padding sum when that is smaller.
            MeasuredWidth = MeasureSpec.Resolve(width, widthMeasureSpec);
            MeasuredHeight = MeasureSpec.Resolve(height, heightMeasureSpec);
        }

        /// <summary>The size the content wants: the padding alone for a plain view.</summary>
        internal virtual (int Width, int Height) OnMeasure(int widthMeasureSpec, int heightMeasureSpec) =>
            (PaddingLeft + PaddingRight, PaddingTop + PaddingBottom);

        public static class MeasureSpec
        {
            const int ModeMask = unchecked((int)0xC0000000);

            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | ((int)mode & ModeMask);

            public static int GetSize(int measureSpec) => measureSpec & ~ModeMask;

            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & ModeMask);

            internal static int Resolve(int size, int measureSpec) => GetMode(measureSpec) switch
            {
                MeasureSpecMode.Exactly => GetSize(measureSpec),
                MeasureSpecMode.AtMost => Math.Min(size, GetSize(measureSpec)),
                _ => size
            };
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context)
            : base(context)
        {
        }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        /// <summary>
        /// Android throws when the child already has a parent, but here no parent is set or
        /// checked, so the same view can be added twice.
        /// </summary>
        public virtual void AddView(View child) => _children.Add(child);

        public virtual void RemoveView(View view) => _children.Remove(view);

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;
    }
}

namespace Android.Webkit
{
    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url)
        {
        }
    }

    public class WebView : Android.Views.ViewGroup
    {
        public WebView(Context context)
            : base(context)
        {
        }

        public WebViewClient WebViewClient { get; private set; }

        /// <summary>The HTML of the page loaded last.</summary>
        public string Data { get; private set; }

        public string Url { get; private set; }

        /// <summary>The page's height in CSS pixels, as the host lays it out (0 until it does).</summary>
        public int ContentHeight { get; set; }

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;

        /// <summary>Loads the page and reports it finished to the client on the main loop.</summary>
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Data = data;
            Url = baseUrl;
            var client = WebViewClient;
            Looper.MainLooper.Post(() => client?.OnPageFinished(this, baseUrl));
        }

        public void StopLoading()
        {
        }

        public void ClearCache(bool includeDiskFiles)
        {
        }

        public void ClearFormData()
        {
        }

        public void ClearHistory()
        {
        }
    }
}
