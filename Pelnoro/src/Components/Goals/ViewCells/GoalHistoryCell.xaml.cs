/*
 * Goal history list cell that updates its check box visibility and grid automation id each time
 * its binding context changes.
 */
using System;
using LANBEREX.IDM.Mobile.ViewModel.Goals;
using Microcharts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components.Goals.ViewCells
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GoalHistoryCell : ViewCell
	{
        public GoalHistoryCell ()
		{
			InitializeComponent ();
            this.BindingContextChanged += GoalHistoryCell_BindingContextChanged;
        }

        private void GoalHistoryCell_BindingContextChanged(object sender, EventArgs e)
        {
            // A cleared context leaves the cell's previous state unchanged.
            if (this.BindingContext == null)
                return;

            var viewModel = this.BindingContext as GoalHistoryItem;
            this.checkBox.IsVisible = viewModel.CompletedCount > 0;

            // For example, a title of Run gives Run_grid.
            grid.AutomationId = viewModel.GoalTitle + "_grid";
        }
    }
}
