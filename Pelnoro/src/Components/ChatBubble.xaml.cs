/*
 * Draws a chat bubble: a label inside a frame, both built by InitializeComponent from XAML. Each
 * bindable property has a static change callback that casts the old and new values and, only if
 * they differ, pushes the new one onto the label or the frame. Reading a property returns the
 * stored bindable value, never the child's current state. On Android, OnMeasure raises the minimum
 * height using GetHeightEstimiate. That method asks a text-size service located through
 * IoCRegistry for a height and keeps the result in cachedHeight, so the first measure pass fixes
 * the estimate.
 */
using System;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatBubble : ContentView
    {
        #region Bindable Properties

        //Text
        public static BindableProperty TextProperty = BindableProperty.Create
                                                      (
                                                          propertyName: "Text",
                                                          returnType: typeof(string),
                                                          declaringType: typeof(ChatBubble),
                                                          defaultValue: "",
                                                          propertyChanged: UpdateText
                                                      );

        /// <summary>
        /// Values set here are copied into the label, and GetHeightEstimiate measures this text in
        /// preference to FormattedText.
        /// </summary>
        public string Text
        {
            get => (string) GetValue(ChatBubble.TextProperty);
            set => SetValue(ChatBubble.TextProperty, value);
        }

        //FormattedText
        public static BindableProperty FormattedTextProperty = BindableProperty.Create
                                                               (
                                                                   propertyName: "FormattedText",
                                                                   returnType: typeof(FormattedString),
                                                                   declaringType: typeof(ChatBubble),
                                                                   propertyChanged: UpdateFormattedText
                                                               );

        /// <summary>
        /// No default value is given, so it starts as null and the first non-null assignment
        /// arrives in the callback with a null old value.
        /// </summary>
        public FormattedString FormattedText
        {
            get => (FormattedString) GetValue(ChatBubble.FormattedTextProperty);
            set => SetValue(ChatBubble.FormattedTextProperty, value);
        }

        //BackgroundColor
        public static BindableProperty BackgroundColorProperty = BindableProperty.Create
                                                                 (
                                                                     propertyName: "BackgroundColor",
                                                                     returnType: typeof(Color),
                                                                     defaultValue: Color.Transparent,
                                                                     declaringType: typeof(ChatBubble),
                                                                     propertyChanged: UpdateBackgroundColor
                                                                 );

        /// <summary>
        /// Goes to the frame, not this view. The XAML gives the frame Gray10; that color stays
        /// until a value other than Transparent is set.
        /// </summary>
        public Color BackgroundColor
        {
            // Returns Transparent until something is assigned, even while the frame still shows
            // its XAML color.
            get => (Color) GetValue(ChatBubble.BackgroundColorProperty);
            set => SetValue(ChatBubble.BackgroundColorProperty, value);
        }

        //LabelStyleClass
        public static BindableProperty LabelStyleClassProperty = BindableProperty.Create
                                                                 (
                                                                     propertyName: "LabelStyleClass",
                                                                     returnType: typeof(string),
                                                                     declaringType: typeof(ChatBubble),
                                                                     defaultValue: "",
                                                                     propertyChanged: UpdateLabelStyleClass
                                                                 );

        /// <summary>
        /// The default empty string never reaches the label, because the callback runs only on a
        /// change away from it.
        /// </summary>
        public string LabelStyleClass
        {
            get { return (string)GetValue(LabelStyleClassProperty); }
            set { SetValue(LabelStyleClassProperty, value); }
        }

        //FrameStyle
        public static BindableProperty FrameStyleProperty = BindableProperty.Create
                                                               (
                                                                   propertyName: "FrameStyle",
                                                                   returnType: typeof(string),
                                                                   declaringType: typeof(ChatBubble),
                                                                   defaultValue: "",
                                                                   propertyChanged: UpdateFrameStyle
                                                               );

        /// <summary>
        /// Holds a resource key, not a Style object. The callback resolves the key to a Style when
        /// the value changes.
        /// </summary>
        public string FrameStyle
        {
            get { return (string)GetValue(FrameStyleProperty); }
            set { SetValue(FrameStyleProperty, value); }
        }
        #endregion

        #region SizeRequest override

        /// <summary>
        /// -1 means no height has been estimated yet.
        /// </summary>
        private double cachedHeight = -1;

        public ChatBubble()
        {
            // Creates the label and frame that every update callback and the measure override
            // dereference.
            InitializeComponent();
        }

        /// <summary>
        /// On Android the minimum height replaces one font-size worth of height with the text-based
        /// estimate. Example: minimum 40, font 16, estimate 104 gives 40 - 16 + 104 = 128.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Starts from the layout's own measurement of the XAML content. Other platforms return
            // it unchanged.
            var result = base.OnMeasure(widthConstraint, heightConstraint);
            if (Device.RuntimePlatform == Device.Android)
            {
                var minimumSize = result.Minimum;
                // Only the first call's widthConstraint affects the estimate, because later calls
                // return the cached value.
                minimumSize.Height = result.Minimum.Height - label.FontSize + GetHeightEstimiate(widthConstraint);
                result.Minimum = minimumSize;
            }

            return result;
        }
        #endregion

        #region Bindable Property Update Functions

        /// <summary>
        /// The static string.Equals tolerates null on either side, so binding null to Text still
        /// passes the comparison and clears the label.
        /// </summary>
        private static void UpdateText(BindableObject bindable, object oldT, object newT)
        {
            var old = (string) oldT;
            var neww = (string) newT;
            if (!string.Equals(old, neww))
            {
                ((ChatBubble) bindable).label.Text = neww;
            }
        }

        private static void UpdateFormattedText(BindableObject bindable, object oldT, object newT)
        {
            // Both casts accept null, because FormattedString is a reference type.
            var old = (FormattedString) oldT;
            var neww = (FormattedString) newT;
            // A null old value always applies the new one, so the first assignment reaches the
            // label.
            if (old is null || !old.Equals(neww))
            {
                ((ChatBubble) bindable).label.FormattedText = neww;
            }
        }

        private static void UpdateBackgroundColor(BindableObject bindable, object oldC, object newC)
        {
            // Color is a struct, so a null value would fail this unboxing cast. Equality compares
            // the color components.
            var old = (Color) oldC;
            var neww = (Color) newC;
            if (!old.Equals(neww))
            {
                ((ChatBubble) bindable).frame.BackgroundColor = neww;
            }
        }

        private static void UpdateLabelStyleClass(BindableObject bindable, object oldT, object newT)
        {
            var old = (string)oldT;
            var neww = (string)newT;
            // Setting an empty string after another value yields a class list holding one empty
            // entry, not an empty list.
            if (!string.Equals(old, neww))
            {
                var chatBubble = (ChatBubble)bindable;
                // Replaces the whole list, so the label carries only this one class.
                chatBubble.label.StyleClass = new System.Collections.Generic.List<string> { neww };
            }
        }

        private static void UpdateFrameStyle(BindableObject bindable, object oldT, object newT)
        {
            var old = (string)oldT;
            var neww = (string)newT;
            if (!string.Equals(old, neww))
            {
                // If the resource found under the key is not a Style, the cast throws
                // InvalidCastException.
                var chatBubble = (ChatBubble)bindable;

               // The key must name a Style in the application-level resources.
               chatBubble.frame.Style = (Style)Application.Current.Resources[neww];
            }
        }
        #endregion

        #region Height estimiate calculation

        /// <summary>
        /// Computed once and then reused. Later calls ignore width and text changes unless
        /// HeightRequest is set.
        /// </summary>
        public double GetHeightEstimiate(double width)
        {

            // An explicit HeightRequest always wins and overwrites the cache.
            if (HeightRequest != -1)
            {
                // HeightRequest is -1 unless it has been set, so any explicit request replaces the
                // cache on every call.
                cachedHeight = HeightRequest;
            }
            
            // This branch runs once per instance unless HeightRequest has been set. Otherwise the
            // first computed value is kept.
            if (cachedHeight == -1)
            {
                // Text takes precedence, and formatted text is measured only when Text is empty.
                var text = string.IsNullOrEmpty(this.Text) ? (FormattedText?.ToString() ?? "") : this.Text;

                // The text is measured with the label's font size and family at the given width,
                // so it must run after InitializeComponent has created the label.
                cachedHeight = IoCRegistry.Locate<ITextSizeService>(true, false).MeasureTextSize(text, width, label.FontSize, label.FontFamily);

                // Short text is raised to a full pill of twice the corner radius. Example:
                // measured 20, radius 24: 28 < 48, so 48, then 56 after the final 8. Measured 60
                // becomes 60 + 48 + 8 = 116.
                if (cachedHeight + 8 < frame.CornerRadius * 2)
                {
                    cachedHeight = frame.CornerRadius * 2;
                }
                else
                {
                    // The threshold already counts the final 8, which makes the result jump. With
                    // radius 24, a measured 39 gives 47 < 48 and ends at 56. A measured 40 gives
                    // 48, which is not less than 48, so it becomes 40 + 48 + 8 = 96.
                    cachedHeight += 48;
                }

                // Added in both branches.
                cachedHeight += 8;
            }

            // When HeightRequest is set, it is returned as is, with neither the pill minimum nor
            // the added padding.
            return cachedHeight;
        }
        #endregion
    }
}
