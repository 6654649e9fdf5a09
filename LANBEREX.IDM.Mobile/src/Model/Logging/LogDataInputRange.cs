/*
 * Holds a Min and Max pair, as doubles, for a logging input range.
 */
namespace LANBEREX.IDM.Mobile.Model.Logging
{
    public class LogDataInputRange
    {
        public double Min { get; set; }
        public double Max { get; set; }
    }
}
