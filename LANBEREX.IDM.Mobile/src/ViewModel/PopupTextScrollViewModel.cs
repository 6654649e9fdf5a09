/*
 * Holds the title, HTML text and URL for a scrolling text popup, read from a string dictionary
 * passed as the navigation parameter.
 */
using System.Collections.Generic;
namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class PopupTextScrollViewModel : BaseBDViewModel
    {
        string _titleText;
        string _htmlText;
        string _url;

        #region Properties
        /// <summary>
        /// The setters are private, so these values change only in OnNavigationStarted, and each
        /// change raises its own notification.
        /// </summary>
        public string TitleText
        {
            get { return this._titleText; }
            private set
            {
                _titleText = value;
                RaisePropertyChanged(nameof(TitleText));
            }
        }
        public string HtmlText
        {
            get { return this._htmlText; }
            private set
            {
                _htmlText = value;
                RaisePropertyChanged(nameof(HtmlText));
            }
        }

        public string URL
        {
            get { return this._url; }
            private set
            {
                _url = value;
                RaisePropertyChanged(nameof(URL));
            }
        }
        #endregion Properties

        #region Callbacks
        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);
            // A parameter of any other type is ignored and leaves all three properties as they
            // were. Each of the keys text, title and url is optional, and a missing key leaves its
            // property unchanged rather than clearing it.
            if (parameters != null && parameters is Dictionary<string, string>)
            {
                var paramDict = (Dictionary<string, string>)parameters;
                if (paramDict.ContainsKey("text"))
                {
                    HtmlText = paramDict["text"];

                }
                if (paramDict.ContainsKey("title"))
                {
                    TitleText = paramDict["title"];

                }
                if (paramDict.ContainsKey("url"))
                {
                    URL = paramDict["url"];

                }
            }

        }
        #endregion Callbacks
    }
}
