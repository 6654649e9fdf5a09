namespace LANBEREX.Common.Droid.Effects.Touch
{
    /// <summary>
    /// The touch effect is handled by the shared Forms code; Init only makes the platform load this
    /// assembly at start, before any page adds the effect.
    /// </summary>
    public static class TouchEffect
    {
        public static void Init()
        {
        }
    }
}
