// Stand-in for SkiaSharp.Extended.Svg (not served by NuGet; SkiaSharp 2.88 has no SVG parser): SKSvg
// loads an SVG document into an SKPicture with a plain SkiaSharp picture recorder. It reads the
// size (width/height, else the viewBox) and draws the shapes of plain icons: g, path, circle,
// ellipse, rect, line and polygon, with fill, stroke, stroke-width, opacity and transform, given as
// attributes or in style. Anything else (gradients, text, clipping, masks) is left out of the
// picture. Not SkiaSharp's code.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace SkiaSharp.Extended.Svg
{
    public class SKSvg
    {
        private static readonly ColorTypeConverter ColorConverter = new ColorTypeConverter();

        public SKPicture Picture { get; private set; }
        public SKSize CanvasSize { get; private set; }

        public SKPicture Load(Stream stream)
        {
            var root = XDocument.Load(stream).Root;
            var viewBox = ParseNumbers((string)root.Attribute("viewBox"));
            var width = ParseLength((string)root.Attribute("width")) ?? (viewBox.Length == 4 ? viewBox[2] : 0);
            var height = ParseLength((string)root.Attribute("height")) ?? (viewBox.Length == 4 ? viewBox[3] : 0);
            CanvasSize = new SKSize(width, height);
            using (var recorder = new SKPictureRecorder())
            {
                var canvas = recorder.BeginRecording(SKRect.Create(CanvasSize));
                if (viewBox.Length == 4 && viewBox[2] > 0 && viewBox[3] > 0)
                {
                    // Each axis is scaled on its own, so a viewBox with a different aspect ratio
                    // is stretched. For example, width 200, height 100 and viewBox 0 0 50 50 scale
                    // x by 4 and y by 2, where SVG's default preserveAspectRatio would scale both
                    // by 2 and centre the drawing.
                    canvas.Scale(width / viewBox[2], height / viewBox[3]);
                    canvas.Translate(-viewBox[0], -viewBox[1]);
                }
                DrawChildren(canvas, root, new Style());
                Picture = recorder.EndRecording();
            }
            return Picture;
        }

        private void DrawChildren(SKCanvas canvas, XElement parent, Style parentStyle)
        {
            foreach (var element in parent.Elements())
            {
                var style = parentStyle.With(element);
                canvas.Save();
                var transform = (string)element.Attribute("transform");
                if (transform != null)
                {
                    var matrix = ParseTransform(transform);
                    canvas.Concat(ref matrix);
                }
                if (element.Name.LocalName == "g")
                {
                    DrawChildren(canvas, element, style);
                }
                else
                {
                    var path = ToPath(element);
                    if (path != null)
                    {
                        using (path)
                        {
                            DrawPath(canvas, path, style);
                        }
                    }
                }
                canvas.Restore();
            }
        }

        private static SKPath ToPath(XElement element)
        {
            float Number(string name) => ParseLength((string)element.Attribute(name)) ?? 0;
            var path = new SKPath();
            switch (element.Name.LocalName)
            {
                case "path":
                    path.Dispose();
                    return SKPath.ParseSvgPathData((string)element.Attribute("d") ?? string.Empty);
                case "circle":
                    path.AddCircle(Number("cx"), Number("cy"), Number("r"));
                    return path;
                case "ellipse":
                    path.AddOval(SKRect.Create(Number("cx") - Number("rx"), Number("cy") - Number("ry"), 2 * Number("rx"), 2 * Number("ry")));
                    return path;
                case "rect":
                    var rx = Number("rx") > 0 ? Number("rx") : Number("ry");
                    var ry = Number("ry") > 0 ? Number("ry") : rx;
                    path.AddRoundRect(SKRect.Create(Number("x"), Number("y"), Number("width"), Number("height")), rx, ry);
                    return path;
                case "line":
                    path.MoveTo(Number("x1"), Number("y1"));
                    path.LineTo(Number("x2"), Number("y2"));
                    return path;
                case "polygon":
                case "polyline":
                    var points = ParseNumbers((string)element.Attribute("points"));
                    path.AddPoly(Enumerable.Range(0, points.Length / 2).Select(i => new SKPoint(points[2 * i], points[2 * i + 1])).ToArray(),
                        element.Name.LocalName == "polygon");
                    return path;
                default:
                    path.Dispose();
                    return null;
            }
        }

        private static void DrawPath(SKCanvas canvas, SKPath path, Style style)
        {
            if (style.Fill.HasValue)
            {
                using (var paint = new SKPaint { Style = SKPaintStyle.Fill, Color = style.WithOpacity(style.Fill.Value), IsAntialias = true })
                {
                    canvas.DrawPath(path, paint);
                }
            }
            if (style.Stroke.HasValue && style.StrokeWidth > 0)
            {
                using (var paint = new SKPaint { Style = SKPaintStyle.Stroke, Color = style.WithOpacity(style.Stroke.Value), StrokeWidth = style.StrokeWidth, IsAntialias = true })
                {
                    canvas.DrawPath(path, paint);
                }
            }
        }

        private static SKMatrix ParseTransform(string transform)
        {
            var matrix = SKMatrix.CreateIdentity();
            foreach (Match match in Regex.Matches(transform, @"(\w+)\s*\(([^)]*)\)"))
            {
                var a = ParseNumbers(match.Groups[2].Value);
                float Arg(int i, float fallback) => a.Length > i ? a[i] : fallback;
                SKMatrix next;
                switch (match.Groups[1].Value)
                {
                    case "translate":
                        next = SKMatrix.CreateTranslation(Arg(0, 0), Arg(1, 0));
                        break;
                    case "scale":
                        next = SKMatrix.CreateScale(Arg(0, 1), Arg(1, Arg(0, 1)));
                        break;
                    case "rotate":
                        next = SKMatrix.CreateRotationDegrees(Arg(0, 0), Arg(1, 0), Arg(2, 0));
                        break;
                    case "matrix" when a.Length == 6:
                        next = new SKMatrix(a[0], a[2], a[4], a[1], a[3], a[5], 0, 0, 1);
                        break;
                    // skewX, skewY and a matrix() without exactly six numbers are skipped while
                    // the rest of the list still applies, though SVG defines skewX and skewY.
                    default:
                        continue;
                }
                matrix = matrix.PreConcat(next);
            }
            return matrix;
        }

        private static float[] ParseNumbers(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return new float[0];
            }
            return Regex.Matches(text, @"[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?")
                .Cast<Match>().Select(m => float.Parse(m.Value, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>
        /// Units are dropped, so "50%" or "10mm" reads as 50 or 10 user units, where SVG resolves
        /// percentages against the viewport and converts millimetres.
        /// </summary>
        private static float? ParseLength(string text)
        {
            var numbers = ParseNumbers(text);
            return numbers.Length > 0 ? numbers[0] : (float?)null;
        }

        /// <summary>
        /// The paint an element inherits from its parents and sets for itself.
        /// </summary>
        private class Style
        {
            public SKColor? Fill { get; private set; } = SKColors.Black;
            public SKColor? Stroke { get; private set; }
            public float StrokeWidth { get; private set; } = 1;
            public float Opacity { get; private set; } = 1;

            public SKColor WithOpacity(SKColor color) => color.WithAlpha((byte)(color.Alpha * Opacity));

            public Style With(XElement element)
            {
                var style = (Style)MemberwiseClone();
                // The style attribute's declarations come last, so they win over the plain attributes.
                var declarations = element.Attributes().Select(a => (Name: a.Name.LocalName, Value: a.Value))
                    .Concat(((string)element.Attribute("style") ?? string.Empty)
                        .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(d => d.Split(new[] { ':' }, 2)).Where(d => d.Length == 2)
                        .Select(d => (Name: d[0].Trim(), Value: d[1].Trim())));
                foreach (var (name, value) in declarations)
                {
                    switch (name)
                    {
                        case "fill":
                            style.Fill = ParseColor(value);
                            break;
                        case "stroke":
                            style.Stroke = ParseColor(value);
                            break;
                        case "stroke-width":
                            style.StrokeWidth = ParseLength(value) ?? 1;
                            break;
                        case "opacity":
                            // Opacity is folded into each colour's alpha rather than applied to
                            // the element or group as one layer, as SVG does. So an overlapping
                            // fill and stroke, or overlapping children of a half-transparent g,
                            // show through each other.
                            style.Opacity = Opacity * (ParseLength(value) ?? 1);
                            break;
                    }
                }
                return style;
            }

            /// <summary>
            /// A colour by name, #hex or rgb(); none, or a paint that is not a colour, is no paint.
            /// </summary>
            private static SKColor? ParseColor(string value)
            {
                if (value == "none")
                {
                    return null;
                }
                try
                {
                    // Xamarin.Forms reads eight-digit hex as #AARRGGBB, while the CSS colours SVG
                    // uses read it as #RRGGBBAA, so such colours come out with their channels
                    // shifted.
                    return ((Color)ColorConverter.ConvertFromInvariantString(value)).ToSKColor();
                }
                catch (InvalidOperationException)
                {
                    return null;
                }
            }
        }
    }
}
