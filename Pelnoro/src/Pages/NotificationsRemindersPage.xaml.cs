/*
 * Code-behind for the notifications and reminders screen; it loads the XAML layout, takes its
 * title from the view model and shows a back button.
 */
using LANBEREX.IDM.Mobile.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    public partial class NotificationsRemindersPage : BDContentPage<NotificationsRemindersViewModel>
    {
        public NotificationsRemindersPage() : base(true, Color.White, false)
        {
            InitializeComponent();
            PageTitle = ViewModel.Title;
            HasBackButton = true;
        }
    }
}
