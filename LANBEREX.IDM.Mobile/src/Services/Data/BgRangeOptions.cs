using LANBEREX.Docstore.Models;

namespace LANBEREX.IDM.Mobile.Services.Data
{
    /// <summary>
    /// The "blood-glucose-range" setting: the default BG unit key and the non-fasting target range
    /// used until the user sets their own.
    /// </summary>
    public class BgRangeOptions
    {
        public string DefaultBGUnit { get; set; }
        public BDQuantity NonFastBGLow { get; set; }
        public BDQuantity NonFastBGHigh { get; set; }
    }
}
