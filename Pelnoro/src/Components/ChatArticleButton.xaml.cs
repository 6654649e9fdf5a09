/*
 * Renders a chat article card as a pressable button. A SkiaSharp canvas draws a rounded, bordered
 * frame with an image column on the left and a divider, and the label is placed to the right of
 * that column once a size is known. A touch effect on the main layout turns a release inside the
 * content into PressedCommand and OnPressed calls. A bookmark button toggles the saved state
 * through the content selector service. Callers load the saved state with an UpdateBookmark
 * overload, which also sets the ContentId and ContentType that later bookmark taps use.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Effects.Touch;
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Utils;
using CommonServiceLocator;
using Pelnoro.Components.Buttons;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatArticleButton : PressableButton
    {
        /// <summary>
        /// Checked before positioning the label; while it is false, every size allocation
        /// repositions the label.
        /// </summary>
        private bool hasLayedOut;
        /// <summary>
        /// Invoked with every touch event the effect reports, before releases are filtered below.
        /// </summary>
        public TouchedAndroidHackCallback OnTouchedAndroid;
        /// <summary>
        /// Set by a bookmark tap on iOS; the next Released touch clears it and returns early, so
        /// that release doesn't also press the card.
        /// </summary>
        private bool bookmarkPressed;
        /// <summary>
        /// Each save, unsave and interaction lookup builds its ContentItem from this id and the
        /// type below.
        /// </summary>
        public string ContentId;
        public string ContentType;
        /// <summary>
        /// Local copy of the saved state; it chooses save or unsave on the next tap and is
        /// overwritten whenever UpdateBookmark reads the service.
        /// </summary>
        protected bool IsBookmarked;
        /// <summary>
        /// Receives the id, type and new saved state after each successful save or unsave.
        /// </summary>
        public BookmarkPressedCallback OnBookmarkPressed;

        public ChatArticleButton()
        {
            InitializeComponent();


            // AspectFill fills the image area and crops the overflow instead of letterboxing.
            icon.Aspect = Aspect.AspectFill;
            InitButtonComponents(label, mainLayout);

            // The effect is added only when the layout has none, so a second touch handler isn't
            // attached.
            if (!mainLayout.Effects.OfType<TouchEffect>().Any())
            {
                var touchEffect = new TouchEffect
                {
                    Capture = true
                };
                touchEffect.TouchAction += OnTouchEffectAction;
                mainLayout.Effects.Add(touchEffect);
            }

            // Every repaint of the canvas redraws the whole frame from the current sizes.
            mainCanvas.PaintSurface += OnMainCanvasViewPaintSurface;
            bookmarkBtn.Clicked += BookmarkBtn_OnPressed;
            // Starts with the empty-bookmark name, as UpdateBookmarkIcon(false) sets, until a
            // saved state is loaded.
            AutomationProperties.SetName(bookmarkBtn, $"emptyBookmark");

            // Titles longer than three lines are cut at the end.
            btnLabel.MaxLines = 3;
            btnLabel.LineBreakMode = LineBreakMode.TailTruncation;
        }

        /// <summary>
        /// Runs as an async void event handler, so its exceptions can't reach a caller; the catch
        /// logs each one and uploads the report.
        /// </summary>
        private async void BookmarkBtn_OnPressed(object sender, EventArgs e)
        {
            try
            {
                // The flag is set only on iOS; OnTouchEffectAction clears it on the next release
                // and skips the card press.
                if (Device.RuntimePlatform == "iOS")
                {
                    bookmarkPressed = true;
                }
                // The state flips only after the service call, so if saving or unsaving throws,
                // IsBookmarked, the icon and the server all keep the old state.
                if (!IsBookmarked)
                {
                    await ServiceLocator.Current.GetInstance<IContentSelectorService>().SaveContentItem(new ContentItem(ContentId) { ContentType = ContentType });
                }
                else
                {
                    await ServiceLocator.Current.GetInstance<IContentSelectorService>().UnsaveContentItem(new ContentItem(ContentId) { ContentType = ContentType });
                }
                IsBookmarked = !IsBookmarked;

                UpdateBookmarkIcon(IsBookmarked);
                OnBookmarkPressed(ContentId, ContentType, IsBookmarked);
            }
            catch (Exception exception)
            {
                Logging.LogExceptionAndUploadToRaygun("Couldn't save bookmark", exception);
            }
        }

        /// <summary>
        /// The label starts at x = imageWidth and spans the remaining width minus the corner
        /// radius, at full height; with the defaults, a 400-wide card gives a label 264 wide
        /// starting at x 120.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Xamarin.Forms reports -1 before a real size is known; this also returns for NaN,
            // since the comparison is false for it.
            if (!(width > -1)) return;

            if (!hasLayedOut)
            {
                AbsoluteLayout.SetLayoutBounds(
                    label, new Rectangle(
                        imageWidth,
                        0,
                        width - imageWidth - cornerRadius,
                        height));
            }
        }

        /// <summary>
        /// Sizes in view units: inset of the outline from the edges, length of each corner curve,
        /// and width of the left image column.
        /// </summary>
        private float border = 2;
        private float cornerRadius = 16;
        private float imageWidth = 120;

        /// <summary>
        /// Paints in four passes: a white rectangle from x = imageWidth to width - imageWidth, a
        /// white mask outside the rounded outline, a divider at the image edge, then the rounded
        /// border stroke.
        /// </summary>
        private void OnMainCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            var info = args.Info;
            SKCanvas canvas = args.Surface.Canvas;

            // Maps view units to surface pixels so all coordinates below are in view units; a
            // 360-wide view on a 1080-pixel surface scales by 3.
            canvas.Scale((float) (info.Width / mainCanvas.Width));
            canvas.Clear();

            // Both border colors are read from the application resources by key on every paint.
            var skBorderColor = ((Color) Application.Current.Resources["Gray2Color"]).ToSKColor();
            var borderPressedColor = ((Color) Application.Current.Resources["Gray4Color"]).ToSKColor();

            var whiteFill = new SKPaint()
            {
                Style = SKPaintStyle.Fill,
                Color = Color.White.ToSKColor(),
                IsAntialias = true,
                StrokeWidth = 0,
            };

            // Stroke width is half the inset, 1 unit with the default border of 2.
            var borderPaint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                IsStroke = true,
                Color = skBorderColor,
                IsAntialias = true,
                StrokeWidth = border / 2,
            };

            // Divider stroke is fixed at 1.5 units whatever the border value.
            var borderPressPaint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                IsStroke = true,
                Color = borderPressedColor,
                IsAntialias = true,
                StrokeWidth = 3f / 2,
            };

            var gray3 = skBorderColor.ToFormsColor();
            gray3.MultiplyAlpha(0.5);

            // Sizes come from the view rather than info because the canvas is already scaled to
            // view units.
            float height = (float) mainCanvas.Height;
            float width = (float) mainCanvas.Width;

            using (var path = new SKPath())
            {
                path.MoveTo(imageWidth, 0);
                path.LineTo(width - imageWidth, 0);
                path.LineTo(width - imageWidth, height);
                path.LineTo(imageWidth, height);
                path.LineTo(imageWidth, 0);

                canvas.DrawPath(path, whiteFill);
            }

            // InverseWinding makes filling this path cover everything outside the rounded outline,
            // so it paints white over the square corners beyond the border.
            var opaquePath = new SKPath
            {
                FillType = SKPathFillType.InverseWinding
            };

            using (var path = opaquePath)
            {
                // Each corner is a quadratic curve whose control point is the square corner,
                // giving a rectangle inset by border on every side with corners cornerRadius long.
                path.MoveTo(border, border + cornerRadius);
                path.QuadTo(new SKPoint(border, border), new SKPoint(border + cornerRadius, border));
                path.LineTo(width - border - cornerRadius, border);
                path.QuadTo(new SKPoint(width - border, border), new SKPoint(width - border, border + cornerRadius));
                path.LineTo(width - border, height - border - cornerRadius);
                path.QuadTo(new SKPoint(width - border, height - border),
                            new SKPoint(width - border - cornerRadius, height - border));
                path.LineTo(border + cornerRadius, height - border);
                path.QuadTo(new SKPoint(border, height - border), new SKPoint(border, height - border - cornerRadius));
                path.LineTo(border, border);

                canvas.DrawPath(path, whiteFill);
            }

            using (var path = new SKPath())
            {
                // Inset by border at top and bottom so the divider ends on the outline.
                path.MoveTo(imageWidth, border);
                path.LineTo(imageWidth, height - border);
                canvas.DrawPath(path, borderPressPaint);
            }

            // The same rounded outline as the mask, now stroked, so the border lies on the mask's
            // edge.
            using (var path = new SKPath())
            {
                path.MoveTo(border, border + cornerRadius);
                path.QuadTo(new SKPoint(border, border), new SKPoint(border + cornerRadius, border));
                path.LineTo(width - border - cornerRadius, border);
                path.QuadTo(new SKPoint(width - border, border), new SKPoint(width - border, border + cornerRadius));
                path.LineTo(width - border, height - border - cornerRadius);
                path.QuadTo(new SKPoint(width - border, height - border),
                            new SKPoint(width - border - cornerRadius, height - border));
                path.LineTo(border + cornerRadius, height - border);
                path.QuadTo(new SKPoint(border, height - border), new SKPoint(border, height - border - cornerRadius));
                path.LineTo(border, border + cornerRadius);

                canvas.DrawPath(path, borderPaint);
            }
        }

        /// <summary>
        /// Handles only releases: one that ends an iOS bookmark tap is swallowed, and one whose
        /// location fails Content.PointIsWithinBounds is dropped before any press fires.
        /// </summary>
        protected override void OnTouchEffectAction(object sender, TouchActionEventArgs args)
        {
            if (OnTouchedAndroid != null)
            {
                OnTouchedAndroid(sender, args);
            }

            if (args.Type != TouchActionType.Released) return;
            if (bookmarkPressed)
            {
                // Reset here so only this single release is skipped.
                bookmarkPressed = false;
                return;
            }

            UpdateUI();

            if (!Content.PointIsWithinBounds(args.Location)) return;

            // When both are set, the command runs first, then the callback, each with
            // OnPressedValue.
            if (PressedCommand != null)
            {
                PressedCommand.Execute(OnPressedValue);
            }

            if (OnPressed != null)
            {
                OnPressed(OnPressedValue);
            }
        }

        /// <summary>
        /// These overrides have no body, so the enabled state, background, border color, pressed
        /// source and icon radius set through the base class leave this card unchanged.
        /// </summary>
        protected override void UpdateIsEnabled(bool oldValue, bool newValue)
        {
        }

        public override void UpdateBackgroundColorDisabled(Color oldColor, Color newColor)
        {
        }

        public override void UpdateBackgroundColor(Color oldColor, Color newColor)
        {
        }

        public override void UpdateBorderColor(Color oldColor, Color newColor)
        {
        }

        /// <summary>
        /// The new radius takes effect on the next paint and label layout; nothing here triggers a
        /// redraw.
        /// </summary>
        public override void UpdateCornerRadius(float oldCornerRadius, float newCornerRadius)
        {
            cornerRadius = newCornerRadius;
        }

        public override void UpdateSource(ImageSource oldSource, ImageSource newSource)
        {
            // The base-class source goes to the card image, not to the bookmark button.
            icon.Source = newSource;
        }

        public override void UpdateSourcePressed(ImageSource oldSource, ImageSource newSource)
        {
        }

        public override void UpdateIconRadius(int oldRadius, int newRadius)
        {
        }

        protected override void UpdateLayout()
        {
        }

        /// <summary>
        /// Called on each release that isn't a bookmark tap; with no body, that call has no effect.
        /// </summary>
        public void UpdateUI()
        {
        }

        /// <summary>
        /// Keeps the image and the accessibility name in step; saved gives selectedBookmark for
        /// both.
        /// </summary>
        protected void UpdateBookmarkIcon(bool saved)
        {
            if (saved)
            {
                bookmarkBtn.Source = "selectedBookmark.svg";
                AutomationProperties.SetName(bookmarkBtn, $"selectedBookmark");
            }
            else
            {
                bookmarkBtn.Source = "emptyBookmark.svg";
                AutomationProperties.SetName(bookmarkBtn, $"emptyBookmark");
            }
        }



        /// <summary>
        /// ContentId and ContentType are set before the await, so a bookmark tap during the lookup
        /// already targets the new article. If the service returns null, the old IsBookmarked and
        /// icon stay and a warning is logged.
        /// </summary>
        public async Task UpdateBookmark(string contentId, string contentType)
        {
            ContentId = contentId;
            ContentType = contentType;

            var item = await ServiceLocator.Current.GetInstance<IContentSelectorService>().GetContentItemInteractions(
                new ContentItem(contentId)
                {
                    ContentType = contentType
                });

            if (item != null)
            {
                IsBookmarked = item.IsSaved;
                UpdateBookmarkIcon(IsBookmarked);
            }
            else
            {
                Logging.Warn("Content item interaction was null, we expect it to always return something.");
            }
        }

        /// <summary>
        /// Re-reads the saved state for the current ContentId and ContentType, with the same null
        /// handling as the overload above.
        /// </summary>
        public async Task UpdateBookmark()
        {
            var item = await ServiceLocator.Current.GetInstance<IContentSelectorService>().GetContentItemInteractions(
                new ContentItem(ContentId)
                {
                    ContentType = ContentType
                });

            if (item != null)
            {
                IsBookmarked = item.IsSaved;
                UpdateBookmarkIcon(IsBookmarked);
            }
            else
            {
                Logging.Warn("Content item interaction was null, we expect it to always return something.");
            }
        }

        /// <summary>
        /// Sets the state without calling the service; nothing is awaited, so the returned task has
        /// already finished.
        /// </summary>
        public async Task UpdateBookmark(bool saved)
        {
            IsBookmarked = saved;
            UpdateBookmarkIcon(IsBookmarked);
        }
    }
}
