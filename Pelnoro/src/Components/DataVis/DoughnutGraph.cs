using SkiaSharp.Views.Forms;
using SkiaSharp;
using System.Collections.Generic;
using Xamarin.Forms;
namespace Pelnoro.Components.DataVis
{
	public class DoughnutGraph : SKCanvasView
	{
		List<DoughnutSection> _sections;

		/// <summary>
		/// Gets/Sets a collection of sections used to populate a section of the canvas.
		/// </summary>
		public List<DoughnutSection> Sections
		{
			get { return _sections; }
			// Only assigning a new list redraws; changing the current list in place does not.
			set { _sections = value; InvalidateSurface(); }
		}

		/// <summary>
		/// A doughnut graph with multiple sections.
		/// </summary>
		public DoughnutGraph()
		{
			PaintSurface += UpdateGraph;
		}

		void UpdateGraph(object sender, SKPaintSurfaceEventArgs args)
		{
			SKImageInfo skImageInfo = args.Info;
			SKCanvas skCanvas = args.Surface.Canvas;

			// Scale device pixels to Xamarin.Forms units so the rest of the drawing can use Width
			// and Height.
			skCanvas.Scale((float)(skImageInfo.Width / Width));
			skCanvas.Clear();

			// The canvas is already cleared, so a null list shows an empty chart.
			if (Sections == null) return;

			var totalCount = 0.0;
			foreach (var section in Sections)
			{
				totalCount += section.Value;
			}

			var bound = (float)Height;
			var cw = (float)Width;
			var pi = (float)(bound / 2.6f);
			var g = 0.05;

			SKRect rectangle = new SKRect(cw / 2 - pi, bound / 2 - pi, cw / 2 + pi, bound / 2 + pi);

			var startingPoint = 0.0;
			var currentSectionValue = 0.0;
			var gaps = g * Sections.Count;

			foreach (var section in Sections)
			{
				var paint = new SKPaint
				{
					Style = SKPaintStyle.Stroke,
					Color = section.SectionColor.ToSKColor(),
					IsAntialias = true,
					StrokeCap = SKStrokeCap.Round,
					StrokeWidth = 16
				};

				// Each section gets its share of what is left after the gaps, so sections plus
				// gaps make exactly one turn. For example, with 4 sections the gaps take 0.2, and
				// a value of 25 out of 100 gives 0.25 × 0.8 = 0.2 of a turn (72°).
				currentSectionValue = ((section.Value / totalCount) * (1 - gaps));

				var path = new SKPath();
				path.ArcTo(rectangle, (float)(360 * startingPoint), (float)(360 * currentSectionValue), false);

				skCanvas.DrawPath(path, paint);
				// Advance past this arc and one gap of 0.05 of a turn (18°).
				startingPoint += currentSectionValue + g;
			}
		}
	}

	/// <summary>
	/// Section type for a doughnut graph.
	/// </summary>
	public struct DoughnutSection
	{
		/// <summary>
		/// Gets/Sets a section color.
		/// </summary>
		public Color SectionColor { get; set; }
		/// <summary>
		/// Gets/Sets the value of a section in a doughnut graph.
		/// </summary>
		public double Value { get; set; }

		/// <summary>
		/// Initializes a section for a Doughnut graph.
		/// </summary>
		/// <param name="value">Section Value.</param>
		/// <param name="sectionColor">Section color.</param>
		public DoughnutSection(double value, Color sectionColor)
		{
			SectionColor = sectionColor;
			Value = value;
		}
	}
}
