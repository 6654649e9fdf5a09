// Stand-in for Mono.Android's Android.Views and Android.Webkit: views hold the state the code sets;
// nothing is drawn, and a WebView keeps the page it was given (no HTML engine here).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Views
{
    public partial class View : Java.Lang.Object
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

        public bool VerticalScrollBarEnabled { get; set; } = true;

        public bool HorizontalScrollBarEnabled { get; set; } = true;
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

        public virtual void AddView(View child) => _children.Add(child);

        public virtual void RemoveView(View view) => _children.Remove(view);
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
