/*
 * Draws a circular goal-progress ring with SkiaSharp on two stacked canvases and keeps them
 * repainted as properties change. doughnutCanvas paints a grey track and a coloured arc that
 * starts at the top and sweeps clockwise by PercentComplete, a fraction where 1 is a full turn.
 * svgCanvas paints an SVG icon in the middle and, optionally, a small marker icon at the tip of
 * the arc. The parsed SVG is cached and cleared whenever SvgSource changes. Most setters
 * invalidate one or both canvases so the next paint picks up the new value. AnimateTo moves
 * PercentComplete through a Tween and queues any further targets while one is running.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using LANBEREX.IDM.Mobile.SharedResources;
using Pelnoro.Utils;
using Pelnoro.Utils.Animation;
using Pelnoro.Utils.Animation.Easing;
using Pelnoro.Utils.Animation.Interpolation;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LANBEREX.IDM.Mobile.Utils;

namespace Pelnoro.Components.Goals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GoalTracker
    {
        /// <summary>
        /// Ring thickness in device-independent units, used for both the track and the progress
        /// arc; the centre icon shrinks as this grows.
        /// </summary>
        public int _strokeWidth = 32;
        /// <summary>
        /// Base sizes read from platform-adjusted resources; the labels always get these multiplied
        /// by _fontScale.
        /// </summary>
        public double _mainFontSize = ResourceUtil.GetPlatformAdjustedValue<double>("GoalTrackerTitleFontSize");
        double SubTextFontSize = ResourceUtil.GetPlatformAdjustedValue<double>("GoalTrackerSubTitleFontSize");
        public double _fontScale = 1;

        Color _svgTintColor;
        /// <summary>
        /// Backing-field property: setting it only triggers a repaint of the icon canvas, where a
        /// non-transparent value tints the centre SVG.
        /// </summary>
        public Color SvgTintColor
        {
            get => _svgTintColor;
            set
            {
                _svgTintColor = value;

                if (svgCanvas != null)
                {
                    svgCanvas.InvalidateSurface();
                }
            }
        }

        /// <summary>
        /// Invalidates both canvases because the stroke width affects both the ring and the centre
        /// icon size.
        /// </summary>
        public int StrokeWidth
        {
            get => _strokeWidth;
            set
            {
                _strokeWidth = value;
                if (doughnutCanvas != null)
                {
                    doughnutCanvas.InvalidateSurface();
                }

                if (svgCanvas != null)
                {
                    svgCanvas.InvalidateSurface();
                }
            }
        }

        public double MainFontSize
        {
            get => _mainFontSize;
            set
            {
                _mainFontSize = value;
                if (mainTextLabel != null)
                {
                    mainTextLabel.FontSize = _mainFontSize * FontScale;
                }
            }
        }

        /// <summary>
        /// Rescales both labels at once, e.g. a base size of 20 with FontScale 1.5 gives a 30-point
        /// header.
        /// </summary>
        public double FontScale
        {
            get => _fontScale;
            set
            {
                _fontScale = value;
                if (mainTextLabel != null)
                {
                    mainTextLabel.FontSize = _mainFontSize * FontScale;
                }
                if (subTextLabel != null)
                {
                    subTextLabel.FontSize = SubTextFontSize * FontScale;
                }
            }
        }

        public static BindableProperty SvgSourceProperty =
            BindableProperty.Create(nameof(SvgSource), typeof(string), typeof(GoalTracker), default(string),
                BindingMode.OneWay, propertyChanged: (bindable, oldV, newV) =>
                {
                    var donitso = (GoalTracker)bindable;
                    donitso.UpdateSvgSource((string)oldV, (string)newV);
                });
        public string SvgSource
        {
            get => (string)GetValue(SvgSourceProperty);
            set => SetValue(SvgSourceProperty, value);
        }

        /// <summary>
        /// Dropping the cached svg makes the next paint of svgCanvas call LoadSvg again with the
        /// new source.
        /// </summary>
        void UpdateSvgSource(string oldSource, string newSource)
        {
            if (oldSource != newSource)
            {
                svg = null;
                if(svgCanvas != null)
                svgCanvas.InvalidateSurface();
            }
        }

        public static BindableProperty SvgTintColorProperty =
            BindableProperty.Create(nameof(SvgTintColor), typeof(Color), typeof(GoalTracker), Color.Transparent);

        public static BindableProperty PercentCompleteProperty =
            BindableProperty.Create(nameof(PercentComplete), typeof(double), typeof(GoalTracker), default(double),
                BindingMode.OneWay, propertyChanged: (bindable, oldV, newV) =>
                {
                    var donitso = (GoalTracker)bindable;
                    donitso.UpdatePercentComplete((double)oldV, (double)newV);
                });
        public double PercentComplete
        {
            get => (double)GetValue(PercentCompleteProperty);
            set => SetValue(PercentCompleteProperty, value);
        }

        /// <summary>
        /// Values within 0.001 of each other are treated as unchanged, which skips a repaint.
        /// </summary>
        void UpdatePercentComplete(double oldPercent, double newPercent)
        {
            if (!oldPercent.EqualsWithinTolerance(newPercent, 0.001))
            {
                PercentComplete = newPercent;

                if (doughnutCanvas != null)
                {
                    doughnutCanvas.InvalidateSurface();
                }

                if (svgCanvas != null)
                {
                    svgCanvas.InvalidateSurface();
                }
            }
        }

        /// <summary>
        /// Moves a small copy of the SVG onto a white dot at the end of the progress arc.
        /// </summary>
        bool _showSmallIcon;
        public bool ShowSmallIcon
        {
            get => _showSmallIcon;
            set
            {
                _showSmallIcon = value;
                if(svgCanvas!= null)
                svgCanvas.InvalidateSurface();
            }
        }

        bool _showCenterIcon;
        public bool ShowCenterIcon
        {
            get => _showCenterIcon;
            set
            {
                _showCenterIcon = value;
                if(svgCanvas!= null)
                svgCanvas.InvalidateSurface();
            }
        }

        string _headerText;
        public string HeaderText
        {
            get => _headerText;
            set
            {
                _headerText = value;

                if (mainTextLabel != null)
                {
                    mainTextLabel.Text = this.HeaderText;
                } 
            }
        }

        string _subHeaderText;
        public string SubHeaderText
        {
            get => _subHeaderText;
            set
            {
                _subHeaderText = value;
                if (subTextLabel != null)
                {
                    subTextLabel.Text = this.SubHeaderText;
                }
            }
        }


        /// <summary>
        /// Non-null while an animation runs; AnimateTo relies on this to decide whether to queue or
        /// start.
        /// </summary>
        protected Tween TweenDonut;
        /// <summary>
        /// Cached parse of SvgSource; null means it must be (re)loaded on the next paint.
        /// </summary>
        SKSvg svg;
        float rotation = 0;
        bool flipped = false;

        /// <summary>
        /// InitializeComponent must run first because it creates the canvases and labels that the
        /// handlers and font sizes below refer to.
        /// </summary>
        public GoalTracker()
        {
            InitializeComponent();

            doughnutCanvas.PaintSurface += UpdateTracker;
            svgCanvas.PaintSurface += UpdateSvg;

            ShowCenterIcon = true;
            mainTextLabel.FontSize = MainFontSize * FontScale;
            subTextLabel.FontSize = SubTextFontSize * FontScale;
        }

        /// <summary>
        /// Together these let ShowText be called before layout: the request is remembered and
        /// applied on the first OnMeasure.
        /// </summary>
        bool measureComplete = false;
        bool showText = false;

        /// <summary>
        /// Each call turns the view 0.0625 degrees, so reaching 90 takes 1440 calls and a full turn
        /// takes 5760. At 90, while the view is edge-on, it swaps the icon and the text once;
        /// flipped blocks repeated swaps. At 270 flipped is cleared so the swap happens again,
        /// restoring the original face. Returns true once a full turn is done.
        /// </summary>
        bool MaybeRotate()
        {
            RotationY += 0.0625;
            if (RotationY >= 90)
            {
                if (RotationY >= 270)
                {
                    flipped = false;
                }
                if (flipped == false)
                {
                    ShowCenterIcon = !ShowCenterIcon;
                    centerTextHolder.IsVisible = !centerTextHolder.IsVisible;
                    flipped = true;
                }
            }

            return RotationY >= 360;
        }

        /// <summary>
        /// Always requests a square that uses the smaller constraint, e.g. 300 by 500 gives 300 by
        /// 300, so the ring is never stretched.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {

            measureComplete = true;
            if (this.showText)
            {
                UpdateTextVisibility();
            }

            if (widthConstraint < heightConstraint)
            {
                return new SizeRequest(new Size(widthConstraint, widthConstraint));
            }
            else
            {
                return new SizeRequest(new Size(heightConstraint, heightConstraint));
            }
        }

        public void ShowText()
        {
            this.showText = true;

            if (this.measureComplete)
            {
                UpdateTextVisibility();
            }
        }

        /// <summary>
        /// Swaps the centre icon for the text holder.
        /// </summary>
        protected void UpdateTextVisibility()
        {
            ShowCenterIcon = false;
            centerTextHolder.IsVisible = true;
        }

        protected DateTimeOffset AnimationStartTime;
        protected uint AnimationLengthMs;

        /// <summary>
        /// The timer fires about every 33 ms, roughly 30 frames a second, and keeps repeating while
        /// the callback returns true.
        /// </summary>
        protected void StartAnimating(uint lengthMS)
        {
            Device.StartTimer(TimeSpan.FromMilliseconds(33), UpdateAnimation);
        }

        protected bool UpdateAnimation()
        {
            return true;
        }

        /// <summary>
        /// A source whose first character is '&lt;' is parsed as inline SVG markup; anything else
        /// is treated as an embedded resource name and read first. An empty string throws here, and
        /// the paint handler's catch logs it.
        /// </summary>
        void LoadSvg()
        {

            svg = new SKSvg();
            if (SvgSource.ElementAt(0) != '<')
            {
                var stringPath = EmbeddedResourceReader.Read(SvgSource);
                svg.Load(stringToStream(stringPath));
            }
            else
            {
                svg.Load(stringToStream(SvgSource));
            }

        }

        /// <summary>
        /// Evaluated when the static ProgressColor field initialises, so the "Accent12Color"
        /// resource must already be in the application resources at that point.
        /// </summary>
        public static Color DefaultProgressColor => (Color)Application.Current.Resources["Accent12Color"];

        /// <summary>
        /// Registered under the name "GoalProgressColor"; its change callback repaints both
        /// canvases.
        /// </summary>
        public static readonly BindableProperty ProgressColor = BindableProperty.Create(
            propertyName: "GoalProgressColor",
            returnType: typeof(Color),
            declaringType: typeof(GoalTracker),
            defaultValue: DefaultProgressColor,
            propertyChanged: (bindable, oldV, newV) =>
            {
                ((GoalTracker)bindable).UpdateGoalProgressColor((Color)oldV, (Color)newV);
            });

        public Color GoalProgressColor
        {
            get => (Color)GetValue(ProgressColor);
            set => SetValue(ProgressColor, value);
        }

        void UpdateGoalProgressColor(Color oldColor, Color newColor)
        {
            GoalProgressColor = newColor;

            if (doughnutCanvas != null)
            {
                doughnutCanvas.InvalidateSurface();
            }

            if (svgCanvas != null)
            {
                svgCanvas.InvalidateSurface();
            }
        }

        /// <summary>
        /// Paints the icon layer. After scaling the canvas, all coordinates are in
        /// device-independent units, the same units as Width and Height.
        /// </summary>
        void UpdateSvg(object sender, SKPaintSurfaceEventArgs args)
        {
            try
            {
                var info = args.Info; // the image information for this instance of the canvas
                SKCanvas canvas = args.Surface.Canvas; // the canvas used to draw on
                // Converts device-independent units to pixels, e.g. a 400-pixel surface on a
                // 200-unit-wide view gives 2.
                var scale = info.Width / this.Width; // since we cannot trust the height, we calculate it based on the width

                
                var strokeShift = 16.0;
                // Equal to (Height - 32 * scale) / √2, the side of a square inscribed in a circle
                // of that diameter. With Height 200 and scale 2 this is about 96.2, and the text
                // area is sized to it.
                var strokeOffset = Math.Sqrt(Math.Pow( this.Height - (strokeShift * scale * 2), 2) / 2);

                AbsoluteLayout.SetLayoutBounds(innerLayout, new Rectangle(0.5, 0.5, strokeOffset, strokeOffset));


                canvas.Clear(); // Clear the canvas - you may start with something like SKColors.White
                canvas.Scale((float)scale); // remember the scale and change the whole canvas
                
                var h = (float) this.Height;
                var w = (float) this.Width;
                
                // The ring's centre-line radius leaves room for the stroke inside the view, e.g. a
                // height of 200 gives about 76.9.
                var radius = h / 2.6f;

                // A height of -1 means the view has no size yet; the canvas has already been
                // cleared, so it stays blank.
                if (this.Height == -1)
                {
                    return;
                }
                
                var center = new SKRect(w / 2 - radius, h / 2 - radius, w / 2 + radius, h / 2 + radius);
                    
                if (ShowCenterIcon && SvgSource != null)
                {
                    if (svg == null)
                    {
                        LoadSvg();
                    }

                    // Works out to 2 * |radius - StrokeWidth|. With a radius of 76.9 and a stroke
                    // of 32 this gives about 89.8, so the icon fits inside the ring.
                    var radiusOfSvg = (float)Math.Sqrt(Math.Pow((radius - StrokeWidth) * 2, 2));
                    if (SvgSource.Contains("icon_thumbs_up"))
                    {
                        // For this icon the width is divided by √2 and uses 1.2 times the stroke,
                        // e.g. (76.9 - 38.4) * 2 / 1.414 ≈ 54.4.
                        radiusOfSvg = (float)Math.Sqrt(Math.Pow((radius - (this.StrokeWidth * 1.2f)) * 2, 2) / 2);
                    }

                    var desiredWidth = radiusOfSvg;
                    
                    // Uniform scale that maps the SVG's own width onto the target width; the
                    // height is scaled by the same factor.
                    var scaleDiff = desiredWidth / svg.CanvasSize.Width;

                    var xDiff = w / 2 - (svg.CanvasSize.Width * scaleDiff) / 2;
                    var yDiff = h / 2 - (svg.CanvasSize.Height * scaleDiff) / 2;

                    canvas.Translate(new SKPoint(xDiff, yDiff));

                    var matrix = SKMatrix.MakeScale(scaleDiff, scaleDiff);

                    // SrcIn keeps the SVG's alpha shape but replaces its colours with the tint; a
                    // fully transparent tint skips the paint so the original colours show.
                    var tintPaint = SvgTintColor.A > 0
                        ? new SKPaint { ColorFilter = SKColorFilter.CreateBlendMode(SvgTintColor.ToSKColor(), SKBlendMode.SrcIn) }
                        : null;

                    canvas.DrawPicture(svg.Picture, ref matrix, tintPaint);

                    // Undoes the centring translation so the small-icon drawing below starts from
                    // the scaled origin again.
                    canvas.Translate(new SKPoint(xDiff * -1, yDiff * -1));
                }

                if (ShowSmallIcon && SvgSource != null)
                {
                    var cPaint = new SKPaint
                    {
                        Style = SKPaintStyle.Fill,
                        Color = Color.White.ToSKColor(),
                        IsAntialias = true,
                        StrokeCap = SKStrokeCap.Butt,
                        StrokeWidth = 0
                    };

                    if (svg == null)
                    {
                        LoadSvg();
                    }

                    // Fits the SVG to 32 units, the diameter of the white dot that has radius
                    // strokeShift.
                    var scaleDiffSVGTemp = (float)strokeShift * 2 / svg.CanvasSize.Width;
                    var matrixSvg = SKMatrix.MakeScale(scaleDiffSVGTemp, scaleDiffSVGTemp);

                    // At exactly zero the marker sits at the top of the ring, where the progress
                    // arc starts.
                    if (PercentComplete == 0)
                    {

                        canvas.DrawCircle(new SKPoint(w / 2, h / 2 - radius), (float)strokeShift, cPaint);
                        canvas.Translate(
                           new SKPoint(w / 2 - svg.CanvasSize.Width * scaleDiffSVGTemp / 2,
                               h / 2 - radius - svg.CanvasSize.Width * scaleDiffSVGTemp / 2));
                        canvas.DrawPicture(svg.Picture, ref matrixSvg);
                    }
                    else
                    {

                        // Converts the arc end to radians. In Skia's y-down coordinates, 270
                        // degrees is the top and angles increase clockwise, e.g. 0.25 gives
                        // 359.975 degrees, the right-hand side.
                        double newRotation = (270 + (float)(this.PercentComplete * (360 - .1))) * Math.PI / 180;

                         
                        var radiusInt = (center.Right - center.Left) / 2;
                        SKPoint centerPoint = default(SKPoint);
                        centerPoint.X = center.Left + radiusInt;
                        centerPoint.Y = center.Top + radiusInt;


                        canvas.DrawCircle(new SKPoint(centerPoint.X + (float)(radiusInt * Math.Cos(newRotation)), centerPoint.Y + (float)(radiusInt * Math.Sin(newRotation))), (float)strokeShift, cPaint);
                        // This translation is not undone because nothing else is drawn on this
                        // canvas afterwards.
                        canvas.Translate(new SKPoint(centerPoint.X + (float)(radiusInt * Math.Cos(newRotation) - svg.CanvasSize.Width * scaleDiffSVGTemp / 2), centerPoint.Y + (float)(radiusInt * Math.Sin(newRotation)) - svg.CanvasSize.Width * scaleDiffSVGTemp / 2));
                        canvas.DrawPicture(svg.Picture, ref matrixSvg);
                    }
                }
            }
            catch (Exception e)
            {
                Logging.Error("Drawing error", e);
            }
        }

        /// <summary>
        /// Paints the ring layer using the same scale, radius and centre square as UpdateSvg, so
        /// the arc lines up with the marker.
        /// </summary>
        void UpdateTracker(object sender, SKPaintSurfaceEventArgs args)
        {
            try
            {
                                
                var info = args.Info; // the image information for this instance of the canvas
                SKCanvas canvas = args.Surface.Canvas; // the canvas used to draw on
                var scale = info.Width / this.Width; // since we cannot trust the height, we calculate it based on the width

                
                var strokeShift = 16.0;
                var strokeOffset = Math.Sqrt(Math.Pow( this.Height - (strokeShift * scale * 2), 2) / 2);
                // Repeats the text-area sizing here as well, so it is updated even when only this
                // canvas repaints.
                AbsoluteLayout.SetLayoutBounds(innerLayout, new Rectangle(0.5, 0.5, strokeOffset, strokeOffset));

                canvas.Clear(); // Clear the canvas - you may start with something like SKColors.White
                canvas.Scale((float)scale); // remember the scale and change the whole canvas
                

                var h = (float) this.Height;
                var w = (float) this.Width;
            
                
                var radius = h / 2.6f;

                var center = new SKRect(w / 2 - radius, h / 2 - radius, w / 2 + radius, h / 2 + radius);
            
                SKPaint backgroundPaint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = ((Color)Application.Current.Resources["TrackerBackground"]).ToSKColor(),
                    IsAntialias = true,
                    StrokeCap = SKStrokeCap.Round,
                    StrokeWidth = StrokeWidth
                };

                var path = new SKPath();

                //Draw track
                path.ArcTo(center, 1, 359, false);
                canvas.DrawPath(path, backgroundPaint);

                SKPaint paint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = GoalProgressColor.ToSKColor(),
                    IsAntialias = true,
                    StrokeCap = SKStrokeCap.Round,
                    StrokeWidth = StrokeWidth
                };

                //Draw progress
                path = new SKPath();
                // Starts at the top and sweeps clockwise, e.g. 0.5 gives 179.95 degrees, ending at
                // the bottom.
                path.ArcTo(center, 270, (float)(359.9 * PercentComplete) , false);
                canvas.DrawPath(path, paint);
            }
            catch (Exception e)
            {
                Logging.Error("error drawing", e);
            }
        }

        /// <summary>
        /// FIFO queue of (target fraction, duration in ms) pairs waiting for the running tween to
        /// finish.
        /// </summary>
        protected List<Tuple<double, long>> AnimationTargets = new List<Tuple<double, long>>();

        /// <summary>
        /// Calls made while a tween runs are queued rather than interrupting it;
        /// HandleAnimateComplete plays them in order.
        /// </summary>
        public void AnimateTo(double value, long timeMs = 2000)
        {
            if (TweenDonut != null)
            {
                AnimationTargets.Add(new Tuple<double, long>(value, timeMs));
            }
            else
            {
                AnimateHelper(value, timeMs);
            }
        }

        protected void AnimateHelper(double value, long timeMs)
        {
            // The tween interpolates from the current PercentComplete to the target on both axes,
            // and each tick is reported to TweenDonutTracker.
            TweenDonut = new Tween(TweenDonutTracker, timeMs);
            TweenDonut.AddInterpolator(new Linear(new PointD(PercentComplete, PercentComplete), new PointD(value, value)));
            var start = new PointD(0, 0);
            var p1 = new PointD(.6, 0);

            var end = new PointD(1, .5);
            var h1 = new PointD(1.5, 1);

            var h2 = new PointD(2, 1.5);
            var t2 = new PointD(2.5, 2);

            var finalEnd =new PointD(3, 2);
            // The three quadratic segments share endpoints (end, then h2), so the easing curve is
            // continuous from (0,0) to (3,2).
            TweenDonut.Easing = new BezierSplineEasing(
                new List<QuadraticBezier> {
                    new QuadraticBezier(start, p1, end),
                    new QuadraticBezier(end, h1, h2),
                    new QuadraticBezier(h2, t2, finalEnd)
                }, 2);

            TweenDonut.Start();
        }

        void TweenDonutTracker(PointD point, bool isRunning)
        {
            // Writing PercentComplete goes through the bindable property's change callback as
            // well, and the explicit invalidations below also cover ticks where the value barely
            // moved.
            this.PercentComplete = point.X;
            doughnutCanvas.InvalidateSurface();
            svgCanvas.InvalidateSurface();

            if (!isRunning)
            {
                HandleAnimateComplete();
            }
        }

        /// <summary>
        /// TweenDonut is cleared first so the next AnimateTo starts immediately. Targets within 0.1
        /// of the current value are skipped by recursing, e.g. at 0.5 with a queue of [0.55, 0.9],
        /// 0.55 is dropped and 0.9 animates.
        /// </summary>
        void HandleAnimateComplete()
        {
            TweenDonut = null;
            if(AnimationTargets.Count > 0)
            {
                var nextTarget = AnimationTargets.ElementAt(0);
                AnimationTargets.Remove(nextTarget);
                if (!PercentComplete.EqualsWithinTolerance(nextTarget.Item1, .1))
                {
                    AnimateHelper(nextTarget.Item1, nextTarget.Item2);
                }
                else
                {
                    HandleAnimateComplete();
                }
            }
        }
        
        /// <summary>
        /// StreamWriter writes UTF-8 by default. Flush pushes the buffered text into the memory
        /// stream, and rewinding to 0 lets SKSvg.Load read from the start. The writer is not
        /// disposed because disposing it would close the stream.
        /// </summary>
        Stream stringToStream(string s)
        {
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }
    }
}
