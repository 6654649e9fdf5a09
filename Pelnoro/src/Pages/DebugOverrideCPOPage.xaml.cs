/*
 * Popup page that passes user actions to its view model: the add button sends the entry's text
 * wrapped in a content object to the add command, and the switch sends its new state to the
 * enabled command.
 */
using LANBEREX.IDM.Mobile.ViewModel;
using GalaSoft.MvvmLight.Command;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LANBEREX.IDM.Mobile.Resources.Bundles;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DebugOverrideCPOPage : BDFullPagePopup<DebugOverrideCpoViewModel>
    {
        public DebugOverrideCPOPage() : base(false, true, false)
        {
            InitializeComponent();
            // Runs after InitializeComponent, so any title set in the XAML is replaced by the
            // resource string.
            InitUI();
        }

        public void InitUI()
        {
            Title = AppResources.DebugOverrideCPODocumentTitle;
        }

        /// <summary>
        /// Entry text is passed unchecked, possibly null or empty.
        /// </summary>
        private void AddContentClickedHandler(object sender, EventArgs args)
        {
            // Each click builds a new Content object, so repeated clicks with the same text send
            // separate objects.
            ViewModel.AddContenToCPODocumentCommand
                .Execute(new DebugOverrideCpoViewModel.Content{ContentId = TextEntry.Text} );
        }

        private void HandleEnabledToggled(object sender, ToggledEventArgs e)
        {
            // e.Value is the switch's state after the toggle, not before.
            ViewModel.EnabledCommand.Execute(e.Value);
        }
    }
}
