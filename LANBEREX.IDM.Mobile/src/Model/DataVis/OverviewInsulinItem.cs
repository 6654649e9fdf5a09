/*
 * Row data for one insulin in an overview list. Setting InsulinName rebuilds the three automation
 * ids by appending the name to fixed prefixes, so the name Basal gives insulinNameLabel_Basal. A
 * null name leaves the bare prefixes ending in an underscore, because concatenation treats null as
 * empty.
 */
using Xamarin.Forms;

namespace LANBEREX.IDM.Mobile.Model.DataVis
{
    public class OverviewInsulinItem
    {
        public OverviewInsulinItem()
        {
        }

        private string _insulinName;

        public string InsulinName
        {
            get => _insulinName;
            set
            {
                _insulinName = value;
                InsulinNameAutomationId = "insulinNameLabel_" + _insulinName;
                AverageUnitsAutomationId = "insulinAverageUnitsLabel_" + _insulinName;
                TotalDosesAutomationId = "insulinTotalDosesLabel_" + _insulinName;
            }
        }
        public string InsulinNameAutomationId { get; set; }
        public string AverageUnitsAutomationId { get; set; }
        public string TotalDosesAutomationId { get; set; }
        public string AverageUnits { get; set; }
        public string TotalDoses { get; set; }
        public Color InsulinDotTintColor { get; set; }
        public bool IsSeperatorVisible { get; set; }
    }
}
