/*
 * Fills the onboarding screen's header, message and button text from the app resource bundle, and
 * binds the continue button to the view model's command that starts the onboarding workflow.
 */
using LANBEREX.IDM.Mobile.ViewModel;
using Pelnoro.Components;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnboardingPage : BDContentPage<OnboardingPageViewModel>
    {
        public OnboardingPage() : base(false, Color.White)
        {
            // This must run before the lines below, because it creates the named controls from the
            // XAML; before it they are null.
            InitializeComponent();

            HeaderLabel.Text = LANBEREX.IDM.Mobile.Resources.Bundles.AppResources.OnboardingPageHeader;
            MessageLabel.Text = LANBEREX.IDM.Mobile.Resources.Bundles.AppResources.OnboardingMessage;
            ContinueButton.Text = LANBEREX.IDM.Mobile.Resources.Bundles.AppResources.OnboardingContinueButton;
            ContinueButton.Command = ViewModel.GoToOnboardingWorkflowCommand;

        }
    }
}
