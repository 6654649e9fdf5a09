using System.Collections.Generic;
using Xamarin.Forms;

namespace Pelnoro.Components.DataVis.Model
{
    /// <summary>
    /// A drawn bar of the insulin chart: where it was drawn, for hit testing a touch, and the
    /// medications it sums, for its tooltip.
    /// </summary>
    public class InsulinBar
    {
        public Rectangle BarLayout { get; set; }
        public List<MedicationInfo> MedicationList { get; set; }
    }
}
