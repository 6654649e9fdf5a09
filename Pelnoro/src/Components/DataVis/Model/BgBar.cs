using System;
using Xamarin.Forms;

namespace Pelnoro.Components.DataVis.Model
{
    /// <summary>
    /// A drawn slot of the blood glucose chart: where it was drawn, for hit testing a touch, and
    /// the readings it shows, for its tooltip.
    /// </summary>
    public class BgBar
    {
        public Rectangle BarLayout { get; set; }
        public float Value { get; set; }
        public float MaxValue { get; set; }
        public float MinValue { get; set; }
        public float Average { get; set; }

        /// <summary>
        /// Whether the slot shows one reading rather than a range of them.
        /// </summary>
        public bool IsSingleUnit { get; set; }

        public DateTimeOffset? DateTime { get; set; }
    }
}
