/*
 * Shows one history list row for a LogInfo item by coloring a dot for the kind of log entry and
 * filling in its time label. Each time the row is bound, it works out the color from whichever
 * entry the item carries and resets the label.
 */
using System;
using LANBEREX.IDM.Mobile.Model.Engagement;
using LANBEREX.IDM.Mobile.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components.DataVis
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoryViewCell : ViewCell
    {
        public HistoryViewCell()
        {
            // Creates the XAML-declared dotImage and dateLabel that the binding handler below
            // uses.
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext != null)
            {
                LogInfo item = BindingContext as LogInfo;
                // The label is shown again on every binding, so a label hidden for an earlier
                // step-count item does not stay hidden.
                dateLabel.IsVisible = true;
                // The checks run in order, so an item with both a dose event and a glucose entry
                // gets the dose color.
                if (item?.DoseEvent != null)
                {
                    // load insulin logger history cell
                    dotImage.TintColor = InsulinChart.GetColor(item.DoseEvent.MedicationId);
                }
                else if (item?.BloodGlucoseLogEntry != null)
                {
                    // load blood glucose logger history cell
                    dotImage.TintColor = (Color)Application.Current.Resources["BgInRangeColor"];
                }
                else if (item?.StepCountEntry != null)
                {
                    // load acivity logger history cell        
                    dotImage.TintColor = (Color)Application.Current.Resources["ActivityGraphColor"];
                    dateLabel.IsVisible = false;
                }

                // A missing timestamp becomes the default DateTime. The text is set even when the
                // label is hidden.
                dateLabel.Text = BundleResourceManager.TranslateTime(item.TimeStamp.GetValueOrDefault());
            }
        }

        protected void OnBinding(object sender, EventArgs e)
        {
        }
    }
}
