/*
 * Coarse text-size buckets: large, small, or the default size.
 */
using Xamarin.Forms;

namespace LANBEREX.IDM.Mobile.Services
{
    public enum FontBucket
    {
        LARGE,
        SMALL,
        DEFAULT
    }
}
