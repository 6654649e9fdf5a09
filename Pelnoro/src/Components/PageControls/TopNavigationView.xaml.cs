/*
 * Copies the base navigation bar's title, subtitle and back-button state onto XAML controls: each
 * Update override calls the base first, then refreshes its label or icon, and a back click runs
 * ButtonPressedCommand with BACK.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components.PageControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopNavigationView : BaseTopNavigationView
    {
        public TopNavigationView() : base()
        {
            InitializeComponent();
            // Runs after InitializeComponent, since BackIcon exists only once the XAML is loaded,
            // and applies the starting HasBackButton value.
            RenderBackIcon(HasBackButton);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Detaches the back handler so a disposed view no longer runs the command.
            BackIcon.Clicked -= OnBackClicked;
        }

        protected override void UpdateTitle(string oldTitle, string newTitle)
        {
            base.UpdateTitle(oldTitle, newTitle);
            TitleLabel.Text = newTitle;
        }

        protected override void UpdateSubtitle(string oldSubtitle, string newSubtitle)
        {
            base.UpdateSubtitle(oldSubtitle, newSubtitle);
            SubtitleLabel.Text = newSubtitle;
            // A null or empty subtitle hides the label instead of leaving a blank line.
            SubtitleLabel.IsVisible = !string.IsNullOrEmpty(newSubtitle);
        }

        protected override void UpdateHasBackButton(bool oldValue, bool newValue)
        {
            base.UpdateHasBackButton(oldValue, newValue);
            RenderBackIcon(newValue);
        }

        protected void OnBackClicked(object sender, EventArgs args)
        {
            // With no command bound, the click does nothing.
            ButtonPressedCommand?.Execute(LANBEREX.IDM.Mobile.Services.BDNavigationEnum.BACK);
        }

        private void RenderBackIcon(bool isVisible)
        {
            BackIcon.IsVisible = isVisible;
        }
    }
}
