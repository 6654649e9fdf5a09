/*
 * Extends the chart library's ChartDataPoint with a range type, a span length and a start date,
 * passing each constructor to the matching base overload. FormattedDate builds an axis or tooltip
 * label from the X value according to the range type; subclasses may replace it.
 */
using LANBEREX.IDM.Mobile.Model.DataVis.DateRange;
using LANBEREX.IDM.Mobile.Resources;
using Syncfusion.SfChart.XForms;
using System;

namespace Pelnoro.Components.DataVis.Model
{
    public class CustomDataPoint : ChartDataPoint
    {
        public DateRangeType DateRangeType;
        /// <summary>
        /// Read only by the Month label, to find the end of the span.
        /// </summary>
        public TimeSpan Range;
        public DateTimeOffset StartDate;

        public CustomDataPoint(IComparable xValue, double yValue) : base(xValue, yValue)
        {
        }

        public CustomDataPoint(IComparable xValue, double high, double low) : base(xValue, high, low)
        {
        }

        public CustomDataPoint(IComparable xValue, double open, double high, double low, double close) : base(xValue, open, high, low, close)
        {
        }

        public CustomDataPoint(IComparable xValue, double open, double high, double low, double close, double volume) : base(xValue, open, high, low, close, volume)
        {
        }

        /// <summary>
        /// Day shows the time of X, Week its date, and Month a start-end pair. Other range types
        /// give an empty string. Each case expects XValue to hold a DateTime, since the nullable
        /// casts throw otherwise.
        /// </summary>
        public virtual string FormattedDate
        {
            get
            {
                string dataLabel = "";
                switch (this.DateRangeType)
                {
                    case DateRangeType.Day:
                        dataLabel = BundleResourceManager.TranslateTime((DateTimeOffset)(XValue as DateTime?));
                        break;
                    case DateRangeType.Week:
                        dataLabel = BundleResourceManager.TranslateDate((DateTime)(XValue as DateTime?));
                        break;
                    case DateRangeType.Month:
                        // With a Range of six days, the label is the X date, a hyphen, and the
                        // date six days later.
                        dataLabel = BundleResourceManager.TranslateDate((DateTime)(XValue as DateTime?)) + "-" + BundleResourceManager.TranslateDate(((DateTime)(XValue as DateTime?)).Add(this.Range));
                        break;
                }

                return dataLabel;
            }
        }
    }
}
