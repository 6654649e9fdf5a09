/*
 * Provides a content view that hosts the range editor viewBGRange and raises OnClickAccept only
 * after the range saves without error, so the host decides what happens next.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Pelnoro.Extensions;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using LANBEREX.IDM.Mobile.Messages;
using Pelnoro.Components;
using System.Runtime.CompilerServices;

namespace Pelnoro.Pages
{
    public partial class BGRangeOnboardingView : ContentView
    {
        public event Action OnClickAccept;

        public BGRangeOnboardingView()
        {
            InitializeComponent();
            viewBGRange.EnableUnitControls(true);
        }

        private void OnClickAcceptRange(object sender, EventArgs e)
        {
            // While the editor reports an error, accepting does nothing.
            if (viewBGRange.Error)
            {
                return;
            }

            // The event is raised only when SaveRange reports success.
            if (viewBGRange.SaveRange())
            { 
                OnClickAccept?.Invoke();
            }
        } 
    }
}
