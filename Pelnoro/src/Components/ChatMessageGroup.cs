using System;
using LANBEREX.Common.Mobile.Effects.Touch;
using LANBEREX.Docstore.Extensions;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Pelnoro.Utils;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using LANBEREX.Common.Mobile.Core;

namespace Pelnoro.Components
{
    public class ChatMessageGroup : ToggleButtonStack
    {
        /// <summary>
        /// Touched handing action callback to pass down to EACH choice button.
        /// </summary>
        public TouchedAndroidHackCallback OnAndroidTouched;

        /// <summary>
        /// Called when a choice is pressed.
        /// </summary>
        public PressedCallback OnChoicePressed;

        /// <summary>
        /// Called when a viewable url within message content is pressed.
        /// </summary>
        public PressedCallback OnUrlPressed;

        /// <summary>
        /// Called when the bookmark for a Docstore Content message is pressed
        /// </summary>
        public BookmarkPressedCallback OnBookmarked;
        
        private string link;
        public bool ShowTimestamp;

        public Message Message {
            get => _message;
            set {
                _message = value;

                // Forms will automatically measure the height first, so cache height on
                // first possible run.
                UpdateMessage();
            }
        }
        public bool IsLast { 
            get => _isLast; 
            set {
                _isLast = value;
                // This runs on every assignment of false, not only when the value changes.
                if (!IsLast)
                {
                    OnButtonPressed(null);
                }
            }
        }

        private bool _isLast;
        private Message _message;

        /// <summary>
        /// If true, the spacer is being shown.
        /// </summary>
        private bool includeSpacer;
        private double heightCache = -1;

        public ChatMessageGroup()
        {
            Orientation = StackOrientation.Vertical;

            Padding = new Thickness(0, 0, 0, 0);
            Margin = new Thickness(0, 0, 0, 0);
            Spacing = 10;
        }

        /// <summary>
        /// Update the message after the message or bot stack has been modified.
        /// </summary>
        public void UpdateMessage()
        {
            // Resets the cached height so the next GetHeightMeasurement call measures the rebuilt
            // children instead of returning the old value.
            heightCache = -1;

            // Every call rebuilds all children from Message, so calling this again does not
            // duplicate views.
            Children.Clear();
            var newAttachments = new List<MessageAttachment>();
            var message = Message;

            ToggleButton selectionPage = null;

            // Timestamp break
            if (message.TimestampText != null)
            {
                var timestampLabel = new BDLabel
                {
                    Style = (Style)Application.Current.Resources["HintSmallLabelStyle"],
                    Text = message.TimestampText,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    AutomationId = "ChatTimeStampText",
                };
                Children.Add(timestampLabel);
            }

            // If an attachment is bound directly to a selection, display it differently.
            var selectionBoundAttachments = message.HasSelection();

            // Check to see whether the attachment's text equals a selection's binding
            // id. If so, we can split it into its own button, otherwise just add the
            // text.
            for (var i = 0; message.Attachments != null &&i < message.Attachments.Count(); i++)
            {
                var attachment = message.Attachments.ElementAt(i);
                
                // If the message was in reply to a selection, we written the selection to
                // the chat history as its own attachment.
                if (attachment.Type == enumAttachmentType.Text)
                {
                    // User text is aligned to the end and bot text to the start.
                    if(message.IsUserMessage)
                        AddMessage(attachment, LayoutOptions.End, message.IsUserMessage);
                    else
                        AddMessage(attachment, LayoutOptions.Start, message.IsUserMessage);
                    continue;
                }
                else if (attachment.Type == enumAttachmentType.Selection)
                {
                    // Show Content Article / Video or a basic toggle-able Choice
                    if (attachment.BindData.ContainsKey(enumBindingFields.TargetContentId.ToString()) &&
                        attachment.BindData.ContainsKey(enumBindingFields.IconFile.ToString()) &&
                        attachment.BindData.ContainsKey(enumBindingFields.Id.ToString()) &&
                        attachment.BindData.ContainsKey(enumBindingFields.TargetContentType.ToString()))
                    {
                        attachment.BindData.TryGetValue(enumBindingFields.TargetContentId.ToString(), out var contentId);
                        attachment.BindData.TryGetValue(enumBindingFields.IconFile.ToString(), out var iconFile);
                        attachment.BindData.TryGetValue(enumBindingFields.TargetContentType.ToString(), out var targetContentType);
                        
                        var targetContent = new ChatArticleButton
                        {
                            Text = attachment.Text,
                            FontSize = (double)Application.Current.Resources["Header5StyleFontSize"],
                            Source = iconFile,
                            Style = Application.Current.Resources["ArticleButtonStyle"] as Style,
                            HorizontalOptions = LayoutOptions.Start,
                            WidthRequest = Application.Current.MainPage.Width * 0.75
                        };
                        // The bookmark state loads asynchronously. The card is added straight
                        // away, and a failure is only logged.
                        targetContent.UpdateBookmark(contentId, targetContentType).ContinueWithExceptionHandler(ex => {
                            if (ex != null) {
                                IoCRegistry.Locate<IErrorHandler>().LogError(this, $"Failed to upate bookmark for contentId {contentId}", ex);
                            }
                        });
                        Children.Add(targetContent);

                        targetContent.OnPressedValue = attachment;
                        // Card presses go through TogglePressed, so they mark the attachment as
                        // the user's selection in the same way as plain choices.
                        targetContent.OnPressed = TogglePressed;
                        targetContent.OnTouchedAndroid = OnAndroidTouched;
                        targetContent.OnBookmarkPressed = OnBookmarked;

                        continue;
                    }

                    var button = new ToggleButton
                    {
                        WidthRequest = Application.Current.MainPage.Width * 0.75,
                        Style = Application.Current.Resources["RoundToggleButtonStyle"] as Style,
                        Text = attachment.Text,
                        FontSize = (double)Application.Current.Resources["Header5StyleFontSize"],
                        AutomationId = "ChoiceToggleButton",
                        OnPressedValue = attachment,
                        OnPressed = TogglePressed,
                        HorizontalOptions = LayoutOptions.End,
                        VerticalOptions = LayoutOptions.CenterAndExpand
                    };
                    button.ContentLabel.HorizontalTextAlignment = TextAlignment.End;

                    // The button is remembered so its toggled state can be restored after the
                    // stack is reset below.
                    if (attachment.IsUserSelection)
                        selectionPage = button;

                    Children.Add(button);
                }
            }
            
            if (!IsLast)            
                OnButtonPressed(null);

            // The reset runs before the toggle so the restored user choice is the one left toggled
            // on. If several attachments are marked as user selections, the last one in the list
            // wins.
            if (selectionPage != null)
            {
                OnButtonPressed(null);
                selectionPage.SetToggled(true);
            }
        }

        protected void AddMessage(MessageAttachment attachment, LayoutOptions layout, bool isUser)
        {
            var bubble = new ChatBubble();
            Match m = null;

            if (!isUser)
            {
                bubble.AutomationId = "ChatBotChatBubbleFrame";
                // URLs are detected only in bot bubbles. User bubbles always take the plain
                // bound-text path.
                m = FindUrl(attachment.Text);
            }
            else
            {
                bubble.AutomationId = "UserChatBubbleFrame";
            }

            if (m != null && m.Success)
            {
                var newAttachment = attachment.Text;

                // Add our Url Touch Effect for opening links in browser
                if (!bubble.Effects.OfType<TouchEffect>().Any())
                {
                    var effect = new TouchEffect
                    {
                        Capture = true
                    };

                    effect.TouchAction += OnLinkTouchEffectAction;
                    bubble.Effects.Add(effect);
                }

                // The link is kept in a field so the touch handler can pass it to OnUrlPressed
                // when the bubble is released.
                link = m.Value;

                var start = attachment.Text.Substring(0, m.Index);
                var end = attachment.Text.Substring(m.Index + m.Length);

                var defaultSpanStyle = new Style(typeof(BDLabel));
                defaultSpanStyle.Setters.Add(new Setter() {Property = Label.TextColorProperty, Value = Application.Current.Resources["DefaultTextColor"]});
                
                var urlSpanStyle = new Style(typeof(BDLabel));
                urlSpanStyle.Setters.Add(new Setter() { Property = Label.TextColorProperty, Value = Application.Current.Resources["LinkTextColor"]});
                
                // Generate spans manually for formatted strings that replace the url in
                // their own color style.
                bubble.FormattedText = new FormattedString
                {
                    Spans =
                    {
                        TextUtils.GenerateSpan(start, defaultSpanStyle),
                        TextUtils.GenerateSpan(link, urlSpanStyle),
                        TextUtils.GenerateSpan(end, defaultSpanStyle)
                    }
                };
            }
            else
            {
                // Bounds bubble back to Message attachment for binding values.
                bubble.SetBinding(ChatBubble.TextProperty, "Text");
                bubble.Text = attachment.Text;
            }

            bubble.BindingContext = attachment;
            bubble.WidthRequest = Application.Current.MainPage.Width * 0.75;
            bubble.FrameStyle = isUser ? "UserChatBubbleStyle" : "BotChatBubbleStyle";
            bubble.HorizontalOptions = layout;

            Children.Add(bubble);
        }

       protected void OnLinkTouchEffectAction(object sender, TouchActionEventArgs args)
        {
            OnAndroidTouched?.Invoke(sender, args);

            // A Released touch opens the link only if it ends inside the bubble content, so
            // dragging off the bubble cancels the tap. The Android callback above still gets every
            // touch action, whatever its location.
            if ((sender as ContentView).Content.PointIsWithinBounds(args.Location))
            {
                if (args.Type == TouchActionType.Released)
                {
                    var text = ((sender as ContentView).BindingContext as MessageAttachment)?.Text;
                    var m = text != null ? FindUrl(text) : null;
                    OnUrlPressed.Invoke(m != null && m.Success ? m.Value : link);
                }
            }
        }

        /// <summary>
        /// As forms handles size requests to Parents first, and each child in order,
        /// there is a chance that we can use the measurements returned from the bot's
        /// stacklayout to dictate our own size requests. Do this only for the height
        /// calculation.
        /// </summary>
        /// <returns></returns>
        public double GetHeightMeasurement()
        {
            var height = 0.0;

            // If we have height chached, dont do full measurements.
            if (heightCache != -1)
                return heightCache;

            var selectionAttachments = Message.HasSelection();
            
            // Number of attachment selections bound to a prompt.
            var numSelections = 0;

            // The width is 75% of the page, the same width given to bubbles and buttons. The
            // height constraint is 600, and only the minimum height of the result is used.
            var size = Measure(Application.Current.MainPage.Width - Application.Current.MainPage.Width * 0.25, 600, MeasureFlags.None);

            // We don't want to readjust the size in anyway, so return the minimum
            // returned from the first forms MeasureMethod in View.
            height = size.Minimum.Height;

            // Space attachments only slightly to account for user either selecting the
            // previous option again, or responding with an unused choice.
            if (includeSpacer)
                height += 8;

            heightCache = height;

            return height;
        }

        private Match FindUrl(string value)
        {
            return Regex.Match(value, @"\b(?:https?://|www\.)\S+\b", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        }

        protected void TogglePressed(object value)
        {
            if (OnChoicePressed != null)
            {
                // The handler is posted to the main thread. Marking IsUserSelection lets a later
                // UpdateMessage restore this choice as toggled.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // A null value still reaches OnChoicePressed but marks nothing and adds no
                    // spacer.
                    if (value != null)
                    {
                        ((MessageAttachment)value).IsUserSelection = true;
                        includeSpacer = true;
                    }
                    OnChoicePressed(value);
                });
            }
        }

        public void UpdateBookmarks(string contentId, string contentType, bool saved)
        {
            foreach (var v in Children) {
                // Only cards that match both the content id and the content type are updated.
                // Failures are logged, and the loop carries on.
                if (v is ChatArticleButton bubble && bubble.ContentId == contentId && bubble.ContentType == contentType) {
                    bubble.UpdateBookmark(saved).ContinueWithExceptionLogging("Failed updating bookmarks in ChatMessageGroup");
                }
            }
        }

        public void UpdateBookmarks(){
            foreach (var v in Children) {
                if (v is ChatArticleButton bubble) {
                    // Each card refreshes its own bookmark state from its stored id and type.
                    bubble.UpdateBookmark().ContinueWithExceptionLogging("Failed updating bookmarks in ChatMessageGroup");
                }
            }
        }
    }
}
