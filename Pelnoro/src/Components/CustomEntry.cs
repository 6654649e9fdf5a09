using Xamarin.Forms;

namespace Pelnoro.Components
{
    /// <summary>
    /// An entry whose platform renderer draws no native background.
    /// </summary>
    public class CustomEntry : Entry
    {
    }
}
