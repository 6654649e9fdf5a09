/*
 * Builds the goal-status page: the page title follows the view model's Title, and two buttons
 * wired to the view model's cancel-goal and delete-goal commands are added after the XAML content.
 * Title changes reach the page through the overridden view-model property-change handler.
 */
using System.ComponentModel;
using LANBEREX.IDM.Mobile.ViewModel.Goals;
using Pelnoro.Components.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GoalStatusPage : BDContentPage<GoalStatusViewModel>
    {
        public GoalStatusPage() : base()
        {
            // InitializeComponent creates the XAML-named elements, so it has to run before
            // MainContainer is used below.
            InitializeComponent();
            // Sets the title once at construction; later Title changes are picked up in
            // OnViewModelPropertyChanged.
            PageTitle = ViewModel.Title;

            BDButton CancelButton = new BDButton() { Text = "Test Cancel"};
            CancelButton.Command = ViewModel.CancelGoalCommand;

            BDButton DeleteButton = new BDButton() { Text = "Test Delete" };
            DeleteButton.Command = ViewModel.DeleteGoalCommand;

            // Both buttons are appended after any children defined in XAML, cancel first and
            // delete second.
            MainContainer.Children.Add(CancelButton);
            MainContainer.Children.Add(DeleteButton);
        }

        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs the base handling first, so this override only adds title syncing on top of it.
            base.OnViewModelPropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                case nameof(GoalStatusViewModel.Title):
                    {
                        PageTitle = ViewModel.Title;
                        break;
                    }
            }
        }
    }
}
