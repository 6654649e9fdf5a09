using LANBEREX.IDM.Mobile.ViewModel.Goals;
using Pelnoro.Pages.ValueConverters;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Pelnoro.Components.Goals.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GoalHistoryHeaderCell : ViewCell
    {
        /// <summary>
        /// Cell for a GoalHistoryHeader item; the tracker's percent, icon and colour are pushed
        /// from code on each binding change rather than bound in XAML.
        /// </summary>
        public GoalHistoryHeaderCell()
        {
            InitializeComponent();
            BindingContextChanged += GoalHistoryCell_BindingContextChanged;
        }

        void GoalHistoryCell_BindingContextChanged(object sender, EventArgs e)
        {
            if (BindingContext == null)
                return;

            // A context that is not a GoalHistoryHeader leaves ds null, and the next line then
            // throws.
            var ds = BindingContext as GoalHistoryHeader;

            // Properties
            tracker.PercentComplete = ds.PercentComplete;
            tracker.SvgSource = ds.IconSource;
            // Converter gets no target type, parameter or culture; the result is cast straight to
            // Color.
            tracker.GoalProgressColor = (Color)GoalTypeToColorConverter.Create.Convert(ds.GoalType, null, null, null);
        }

        private void HeaderLabel_SizeChanged(object sender, EventArgs e)
        {
            //Force height re-calculation whenever label changes to allow button actions and custom colored segments within the label to maintain proper padding/margins and touch area
            if ((sender as BDLabel).Height <= 0)
                return;

            // Cell height follows the title label plus 40 for bottom spacing; zero or negative
            // label heights are skipped above.
            this.layout.HeightRequest = (sender as BDLabel).Height + 40; //Add padding for bottom of cell
            this.ForceUpdateSize();
        }
    }
}
