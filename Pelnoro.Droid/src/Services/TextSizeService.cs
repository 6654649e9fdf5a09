/*
 * Measures the space a string needs by laying it out in a TextView that is never shown. The font
 * size is multiplied by the system font scale and applied in pixels, so results follow the user's
 * text-size setting. MeasureTextSize returns the height at a maximum width. MeasureTextWidth
 * returns the natural width with no limit.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Widget;

namespace Pelnoro.Droid.Services
{
	public class TextSizeService : ITextSizeService
	{
		/// <summary>
		/// Typeface built from the first non-null fontName and returned for every later named
		/// request.
		/// </summary>
		Typeface textTypeface;
		public double MeasureTextSize(string text, double width, double fontSize, string fontName = null)
		{
			float scale = global::Android.App.Application.Context.Resources.Configuration.FontScale;

			TextView textView = new TextView(global::Android.App.Application.Context)
			{
				Typeface = GetTypeface(fontName)
			};
			textView.SetText(text, TextView.BufferType.Normal);
			// E.g. fontSize 14 with scale 1.3 gives 18.2 px.
			textView.SetTextSize(ComplexUnitType.Px, (float)fontSize * scale);
			// AtMost wraps the text at the given width; the unspecified height lets the view grow
			// to fit every wrapped line.
			int widthSpec = Android.Views.View.MeasureSpec.MakeMeasureSpec((int)width, Android.Views.MeasureSpecMode.AtMost);
			int hightSpec = Android.Views.View.MeasureSpec.MakeMeasureSpec(0, Android.Views.MeasureSpecMode.Unspecified);
			textView.Measure(widthSpec, hightSpec);
			return textView.MeasuredHeight;
		}

		public double MeasureTextWidth(string text, double fontSize, string fontName)
		{
			float scale = global::Android.App.Application.Context.Resources.Configuration.FontScale;

			TextView textView = new TextView(global::Android.App.Application.Context)
			{
				Typeface = GetTypeface(fontName)
			};
			textView.SetText(text, TextView.BufferType.Normal);
			textView.SetTextSize(ComplexUnitType.Px, (float)fontSize * scale);
			// With neither dimension limited the text does not wrap, so the width is that of its
			// longest line.
			int heightSpec = Android.Views.View.MeasureSpec.MakeMeasureSpec(0, Android.Views.MeasureSpecMode.Unspecified);
			int widthSpec = Android.Views.View.MeasureSpec.MakeMeasureSpec(0, Android.Views.MeasureSpecMode.Unspecified);
			textView.Measure(heightSpec, widthSpec);
			return textView.MeasuredWidth;
		}

		Typeface GetTypeface(string fontName)
		{
			// A null name gives the system default and leaves the cache untouched.
			if (fontName == null)
				return Typeface.Default;

			if (textTypeface == null)
			{
				textTypeface = Typeface.Create(fontName, TypefaceStyle.Normal);
			}
			return textTypeface;
		}
	}
}
