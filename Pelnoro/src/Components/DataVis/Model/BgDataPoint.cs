/*
 * Represents a blood glucose point for a day, week or month. Its chart high and low come from the
 * high and low readings, and its Y value comes from the average. It carries the unit of measure
 * and the target range. It exposes formatted value strings and range-based colours, which are
 * looked up in application resources.
 */
using LANBEREX.Docstore.Fhir;
using Syncfusion.SfChart.XForms;
using System;
using Xamarin.Forms;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Model.DataVis.DateRange;
using LANBEREX.IDM.Mobile.Resources;

namespace Pelnoro.Components.DataVis.Model
{
    public class BgDataPoint : CustomDataPoint
    {
        /// <summary>
        /// The constructors set AverageBg but leave HighBg and LowBg at zero until a caller assigns
        /// them.
        /// </summary>
        public decimal HighBg { get; set; }

        public decimal LowBg { get; set; }

        public decimal AverageBg { get; set; }

        public UnitOfMeasure UnitOfMeasure { get; private set; }

        public string UnitString
        {
            // Null when no unit is set.
            get { return this.UnitOfMeasure?.ToString(); }
        }

        /// <summary>
        /// Uses a Day range and an average of 0, so YValue ends up 0.
        /// </summary>
        public BgDataPoint(DateTime dateTime, decimal high, decimal low, UnitOfMeasure uom, decimal targetBgLow, decimal targetBgHigh) : this(dateTime, DateRangeType.Day, high, low, 0, uom, targetBgLow, targetBgHigh) { }
        /// <summary>
        /// The base receives dateTime as the X value plus high and low as doubles; High and Low are
        /// then assigned the same values again.
        /// </summary>
        public BgDataPoint(DateTime dateTime, DateRangeType dateType, decimal high, decimal low, decimal average, UnitOfMeasure uom, decimal targetBgLow, decimal targetBgHigh)
            : base(dateTime, Convert.ToDouble(high), Convert.ToDouble(low))
        {
            UnitOfMeasure = uom;
            TargetBgLow = targetBgLow;
            TargetBgHigh = targetBgHigh;

            this.AverageBg = average;
            this.StartDate = dateTime;

            this.DateRangeType = dateType;
            this.High = Convert.ToDouble(high);
            this.Low = Convert.ToDouble(low);

            // The average becomes the plotted Y value.
            this.YValue = Convert.ToDouble(average);
        }

        public string FormattedBgValueHigh
        {
            get { return new BDQuantity(HighBg, UnitOfMeasure).ToString(); }
        }

        public string FormattedBgValue
        {
            get { return new BDQuantity(AverageBg, UnitOfMeasure).ToString(); }
        }
        public string FormattedBgValueAverage
        {
            get { return new BDQuantity(AverageBg, UnitOfMeasure).ToString();  }
        }

        public string FormattedBgValueLow
        {
            get { return new BDQuantity(LowBg, UnitOfMeasure).ToString(); }
        }

        public Color FormattedBgColorHigh
        {
            get { return GetColorByRange(HighBg); }
        }

        public Color FormattedBgColorAverage
        {
            get { return GetColorByRange(AverageBg); }
        }

        public Color FormattedBgValueColor
        {
            get { return GetColorByRange(AverageBg); }
        }

        public Color FormattedBgColorLow
        {
            get { return GetColorByRange(LowBg); }
        }

        public Color BgValueLabelColor
        {
            get
            {
                return Color.Black;
            }
        }

        /// <summary>
        /// Compares against the private target bounds. With targets 70 and 180: 181 gives high, 180
        /// and 70 give in range, and 69.9 gives low.
        /// </summary>
        private Color GetColorByRange(decimal bgValue)
        {
            if (bgValue > TargetBgHigh)
                return (Color)Application.Current.Resources["BGHighColor"];

            if (bgValue >= TargetBgLow)
                return (Color)Application.Current.Resources["BGInRangeColor"];

            return (Color)Application.Current.Resources["BGLowColor"];
        }

        /// <summary>
        /// Unlike the base, every supported range type shows the start date as a date; any other
        /// range type gives an empty string.
        /// </summary>
        public override string FormattedDate
        {
            get
            {
                string dataLabel = "";
                switch (this.DateRangeType)
                {
                    case DateRangeType.Day:
                    case DateRangeType.Week:
                    case DateRangeType.Month:
                        dataLabel = BundleResourceManager.TranslateDate(this.StartDate);
                        break;
                }

                return dataLabel;
            }
        }

        /// <summary>
        /// Set only by the constructors.
        /// </summary>
        private decimal TargetBgLow { get; set; }

        private decimal TargetBgHigh { get; set; }


        public bool Fake { get; set; }
    }
}
