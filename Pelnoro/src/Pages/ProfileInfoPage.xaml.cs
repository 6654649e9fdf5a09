/*
 * Runs a profile info screen with a nickname entry and a list of choices, backed by
 * ProfileInfoViewModel. Each text change is sent to the view model's nickname command. View model
 * property changes are handled on the main thread: enabling nickname editing focuses the entry,
 * and a selected question highlights and scrolls to its first choice.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using LANBEREX.IDM.Mobile.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileInfoPage : BDContentPage<ProfileInfoViewModel>
    {
        public ProfileInfoPage() : base(true, Xamarin.Forms.Color.White, false)
        {
            InitializeComponent();

            PageTitle = ViewModel.Title;

            HasBackButton = true;

            // Width is in pixels, so dividing by density gives layout units: 1080 px at density 3
            // gives 360, and minus 40 leaves 320.
            NickNameEntry.WidthRequest = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density - 40;

            ListView.ItemTemplate = new Templates.ProfileInfoTemplateSelector(ViewModel);
        }

        private void Handle_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            ViewModel.UpdateNickNameCommand.Execute(e.NewTextValue);
        }

        protected override void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);

            // Property changes may arrive off the UI thread, so control updates are queued to the
            // main thread.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                if (e.PropertyName == nameof(ViewModel.CanUpdateNickName))
                {
                    if (ViewModel.CanUpdateNickName)
                    {
                        NickNameEntry.Focus();
                        // Puts the cursor after any existing text.
                        NickNameEntry.CursorPosition = !string.IsNullOrEmpty(NickNameEntry.Text)
                            ? NickNameEntry.Text.Length
                            : 0;
                    }
                }
                else if (e.PropertyName == nameof(ViewModel.SelectedProfileQuestion) && ViewModel.SelectedProfileQuestion != null)
                {
                    var selectedChoice = ViewModel.SelectedProfileQuestion.Choices
                        .FirstOrDefault();

                    // A question with no choices leaves the selection unchanged.
                    if (selectedChoice != null)
                    {
                        ListView.SelectedItem = selectedChoice;
                        ListView.ScrollTo(ListView.SelectedItem, Xamarin.Forms.ScrollToPosition.MakeVisible, true);
                    }
                }
            });
        }
    }
}
