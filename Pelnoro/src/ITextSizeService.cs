/// <summary>
/// Measures text as the platform lays it out, in pixels at the user's font scale.
/// </summary>
public interface ITextSizeService
{
    /// <summary>
    /// The height of the text wrapped at the given width.
    /// </summary>
    double MeasureTextSize(string text, double width, double fontSize, string fontName = null);

    /// <summary>
    /// The width of the text on one line.
    /// </summary>
    double MeasureTextWidth(string text, double fontSize, string fontName);
}
