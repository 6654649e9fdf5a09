/*
 * Holds top and bottom safe-area inset values as doubles.
 */
namespace LANBEREX.IDM.Mobile.Messages
{
    public class SafeAreaInset
    {
        public double TopSafeAreaInset { get; set; }

        public double BottomSafeAreaInset { get; set; }
    }
}
