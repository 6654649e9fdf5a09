/*
 * Builds a text Span that carries the given text and Style.
 */
using Xamarin.Forms;

namespace Pelnoro.Utils
{
    public static class TextUtils
    {
        public static Span GenerateSpan(string text, Style style)
        {
            return new Span { Text = text, Style = style };
        }
    }
}
