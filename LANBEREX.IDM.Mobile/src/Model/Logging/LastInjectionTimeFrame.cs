/*
 * Three coarse buckets for how long ago the last injection was.
 */
namespace LANBEREX.IDM.Mobile.Model.Logging
{
    public enum LastInjectionTimeFrame
    {
        VeryRecently,
        Recently,
        NotRecently
    }
}
