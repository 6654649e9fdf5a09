/*
 * Describes a web view whose page messages arrive through InvokeAction and whose script calls go
 * out through JSFunc. Incoming JSON with an "action" of link, email, phone or deeplink is opened
 * by the device. A link that stays in the view instead replaces Url and clears Source and Uri.
 * Every other message goes to the single callback set by RegisterAction. Outgoing script strings
 * are stored in the bindable JSFunc and also appended to PendingJSFuncs.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.IO;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace LANBEREX.Common.Mobile.Components.WebViews
{
    public class HybridWebView : View
    {
        /// <summary>
        /// Holds at most one callback: RegisterAction replaces it, and Cleanup sets it to null,
        /// after which messages are dropped without notice.
        /// </summary>
        Action<string> action;
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(string), typeof(HybridWebView), null, BindingMode.TwoWay);
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(string), typeof(HybridWebView), null, BindingMode.TwoWay);
        public static readonly BindableProperty UrlProperty = BindableProperty.Create(nameof(Url), typeof(string), typeof(HybridWebView), null, BindingMode.TwoWay);

        public static readonly BindableProperty JSFuncProperty = BindableProperty.Create(nameof(JSFunc), typeof(string), typeof(HybridWebView), null, BindingMode.TwoWay);
        public static readonly BindableProperty OpenExternalLinkInBrowserProperty = BindableProperty.Create(nameof(OpenExternalLinkInBrowser), typeof(bool), typeof(HybridWebView), true, BindingMode.TwoWay);
        public static readonly BindableProperty VideoAutoPlayBrowserProperty = BindableProperty.Create(nameof(VideoAutoPlay), typeof(bool), typeof(HybridWebView), false, BindingMode.TwoWay);
        public static readonly BindableProperty NativeBackgroundColorProperty = BindableProperty.Create(nameof(NativeBackgroundColor), typeof(string), typeof(HybridWebView), null, BindingMode.TwoWay);
        public static readonly BindableProperty ShouldAutoSizeProperty = BindableProperty.Create(nameof(ShouldAutoSize), typeof(bool), typeof(HybridWebView), true, BindingMode.TwoWay);

        /// <summary>
        /// Grows by one on every direct JSFunc assignment, including repeats of the same script;
        /// nothing in this class removes entries.
        /// </summary>
        public List<string> PendingJSFuncs = new List<string>();

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public string Url
        {
            get { return (string)GetValue(UrlProperty); }
            set { SetValue(UrlProperty, value); }
        }

        public string JSFunc
        {
            get { return (string)GetValue(JSFuncProperty); }
            set 
            { 
                SetValue(JSFuncProperty, value);
                // Appends the value just stored. A binding that sets JSFuncProperty calls SetValue
                // directly and skips this line.
                PendingJSFuncs.Add(JSFunc);
            }
        }

        public bool OpenExternalLinkInBrowser
        {
            get { return (bool)GetValue(OpenExternalLinkInBrowserProperty); }
            set { SetValue(OpenExternalLinkInBrowserProperty, value); }
        }

        public bool VideoAutoPlay
        {
            get { return (bool)GetValue(VideoAutoPlayBrowserProperty); }
            set { SetValue(VideoAutoPlayBrowserProperty, value); }
        }

        public void RegisterAction (Action<string> callback)
        {
            action = callback;
        }

        public void Cleanup()
        {
            action = null;
        }

        public void InvokeAction(string data)
        {
            if (data == null)
                return;

            try
            {
                JObject jData = JObject.Parse(data);

                string jAction = (string)jData["action"];
                
                // A "link" goes out only while OpenExternalLinkInBrowser is true, whereas "email",
                // "phone" and "deeplink" go out whatever its value. The callback sees the message
                // before the device opens its "value".
                if(OpenExternalLinkInBrowser && jAction == "link" || jAction == "email" || jAction == "phone" || jAction == "deeplink")
                {
                    action?.Invoke(data);
                    Device.OpenUri(new Uri((string)jData["value"]));
                    return;
                }   
                
                if(jAction == "link")
                {
                    // Reached only for "link" when external opening is off, and the callback is
                    // not run in this case.
                    Source = Uri = null;
                    Url = (string)jData["value"];
                    return;
                }

                // A message with no "action" key reads as null and lands here, as does any unknown
                // action.
                action?.Invoke(data);
            }
            catch {
                // Data that is not a JSON object, or a "value" that cannot form a Uri, ends here,
                // so the callback still gets the raw text.
                action?.Invoke(data);
            }
        }

        public void EvalJSFunction(string jsFunc)
        {
            // Same as assigning JSFunc, so the script is also queued in PendingJSFuncs.
            JSFunc = jsFunc;
        }

        public string NativeBackgroundColor
        {
            get { return (string)GetValue(NativeBackgroundColorProperty); }
            set { SetValue(NativeBackgroundColorProperty, value); }
        }

        public bool ShouldAutoSize
        {
            get { return (bool)GetValue(ShouldAutoSizeProperty); }
            set { SetValue(ShouldAutoSizeProperty, value); }
        }
    }
}
