/*
 * Models insulin chart points and their tooltip entries. Each InsulinToolTipData holds a colour, a
 * display name and a value, and an InsulinDataPoint holds a list of them that the tooltip turns
 * into one column each. The constructors forward to CustomDataPoint, and one of them also stores a
 * colour.
 */
using System;
using System.Collections.Generic;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using Xamarin.Forms;

namespace Pelnoro.Components.DataVis.Model
{
    /// <summary>
    /// A struct, so an entry read from the list is a copy; changing it requires writing it back
    /// into the list.
    /// </summary>
    public struct InsulinToolTipData
    {
        public Color Color;
        public String DisplayName;
        public double Value;

        public InsulinToolTipData(Color color, string displayName, double value)
        {
            Color = color;
            DisplayName = displayName;
            Value = value;
        }
    }

    public class InsulinDataPoint : CustomDataPoint
    {
        /// <summary>
        /// No constructor creates this list, so it stays null until a caller assigns it.
        /// </summary>
        public List<InsulinToolTipData> ToolTipData;

        public DateTimeOffset TimeBucket;
        public Color Color;

        public InsulinDataPoint(IComparable xValue, double yValue) : base(xValue, yValue)
        {
        }

        public InsulinDataPoint(IComparable xValue, double yValue, Color color) : base(xValue, yValue)
        {
            Color = color;
        }

        public InsulinDataPoint(IComparable xValue, double value1, double value2) : base(xValue, value1, value2)
        {
        }

        public InsulinDataPoint(IComparable xValue, double open, double high, double low, double close) : base(xValue, open, high, low, close)
        {
        }

        public InsulinDataPoint(IComparable xValue, double open, double high, double low, double close, double volume) : base(xValue, open, high, low, close, volume)
        {
        }

        public string FormattedInsulinValue
        {
            get
            {
                // YValue 3.456 gives "3.46" followed by a space and the translated insulin units
                // label.
                return Math.Round(YValue, 2) + " " + BundleResourceManager.Translate("LogIndexInsulinUnitsLbl");
            }
        }
    }
}
