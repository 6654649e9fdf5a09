/*
 * Measures text with a PdfFont without letting a failure escape: any exception is logged with the
 * text attached, and a zero size is returned instead. One overload measures the text
 * unconstrained, the other measures it within a given width.
 */
using System;
using LANBEREX.Common.Mobile.Core;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;

namespace Pelnoro.PdfView
{
    public static class PdfFontExtension
    {
        public static SizeF MeasureStringExtended(this PdfFont pdfFont, string text)
        {
            try
            {
                return pdfFont.MeasureString(text);
            }
            catch (Exception ex)
            {
                // The text is attached to the exception's Data so the log shows what failed; null
                // is stored as an empty string.
                ex.Data.Add("text", text ?? string.Empty);
                Logger.Error("Error measuring text while generating Patient Data Report", ex);
            }
            // A failed measurement returns a zero-width, zero-height size, so callers must handle
            // 0 rather than catch an exception.
            return default(SizeF);
        }

        public static SizeF MeasureStringExtended(this PdfFont pdfFont, string text, float width)
        {
            try
            {
                // The text is measured within this width, so wrapping it can increase the returned
                // height.
                return pdfFont.MeasureString(text, width);
            }
            catch (Exception ex)
            {
                ex.Data.Add("text", text ?? string.Empty);
                Logger.Error("Error measuring text while generating Patient Data Report", ex);
            }
            return default(SizeF);
        }
    }
}
