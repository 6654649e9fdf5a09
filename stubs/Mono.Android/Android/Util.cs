// Stand-in for Mono.Android's Android.Util values (Log is with the main loop in OS.cs).
namespace Android.Util
{
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2
    }

    public class TypedValue : Java.Lang.Object
    {
        public int ResourceId { get; set; }
    }
}
