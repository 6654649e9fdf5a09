using Xamarin.Forms;

namespace Pelnoro.Components.DataVis.Model
{
    /// <summary>
    /// A drawn bar of the activity chart: where it was drawn, for hit testing a touch, and its
    /// step count, for its tooltip.
    /// </summary>
    public class ActivityBar
    {
        public Rectangle BarLayout { get; set; }
        public float Value { get; set; }
    }
}
