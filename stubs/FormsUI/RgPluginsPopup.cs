// Stand-in for Rg.Plugins.Popup (not served by NuGet): a PopupPage is a ContentPage, and
// PopupNavigation.Instance pushes and pops popups on the app's own modal navigation
// (Application.Current.MainPage.Navigation), keeping them in its PopupStack. Each push runs the
// page's appearing hooks around it and each removal its disappearing hooks; the animations are
// held, not played. Not Rg.Plugins.Popup's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Center,
        Bottom
    }
}

namespace Rg.Plugins.Popup.Interfaces.Animations
{
    /// <summary>
    /// The animation a popup plays as it appears and disappears.
    /// </summary>
    public interface IPopupAnimation
    {
    }
}

namespace Rg.Plugins.Popup.Animations
{
    /// <summary>
    /// Moves the popup in from PositionIn and out to PositionOut.
    /// </summary>
    public class MoveAnimation : IPopupAnimation
    {
        public MoveAnimation()
        {
        }

        public MoveAnimation(MoveAnimationOptions positionIn, MoveAnimationOptions positionOut)
        {
            PositionIn = positionIn;
            PositionOut = positionOut;
        }

        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
    }

    /// <summary>
    /// Moves the popup and scales it from ScaleIn as it appears and to ScaleOut as it disappears.
    /// </summary>
    public class ScaleAnimation : MoveAnimation
    {
        public ScaleAnimation(MoveAnimationOptions positionIn, MoveAnimationOptions positionOut)
            : base(positionIn, positionOut)
        {
        }

        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public bool HasSystemPadding { get; set; }
        public bool HasKeyboardOffset { get; set; } = true;
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;
        public IPopupAnimation Animation { get; set; }

        /// <summary>
        /// A popup takes no back key of its own: the activity's Popup.SendBackPressed then pops it
        /// through PopupNavigation (Forms would pop it off the modal stack behind PopupStack).
        /// </summary>
        protected override bool OnBackButtonPressed() => false;

        protected virtual void OnAppearingAnimationBegin()
        {
        }

        protected virtual void OnAppearingAnimationEnd()
        {
        }

        protected virtual void OnDisappearingAnimationBegin()
        {
        }

        protected virtual void OnDisappearingAnimationEnd()
        {
        }

        internal void SendAppearingAnimationBegin() => OnAppearingAnimationBegin();
        internal void SendAppearingAnimationEnd() => OnAppearingAnimationEnd();
        internal void SendDisappearingAnimationBegin() => OnDisappearingAnimationBegin();
        internal void SendDisappearingAnimationEnd() => OnDisappearingAnimationEnd();
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        private readonly List<PopupPage> _popupStack = new List<PopupPage>();

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        /// <summary>
        /// The popups shown, bottom first. A copy, so a caller may remove popups while it enumerates.
        /// </summary>
        public IReadOnlyList<PopupPage> PopupStack => _popupStack.ToArray();

        private static INavigation Navigation => Application.Current.MainPage.Navigation;

        public async Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }
            if (_popupStack.Contains(page))
            {
                throw new InvalidOperationException("The popup has been pushed already.");
            }
            _popupStack.Add(page);
            page.SendAppearingAnimationBegin();
            await Navigation.PushModalAsync(page, animate);
            page.SendAppearing();
            page.SendAppearingAnimationEnd();
        }

        public Task PopAsync(bool animate = true)
        {
            if (_popupStack.Count == 0)
            {
                throw new InvalidOperationException("No popup to pop.");
            }
            return RemovePageAsync(_popupStack.Last(), animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            while (_popupStack.Count > 0)
            {
                await RemovePageAsync(_popupStack.Last(), animate);
            }
        }

        /// <summary>
        /// Removes a popup from anywhere in the stack. The modal pages above it are popped and
        /// pushed back without animation.
        /// </summary>
        public async Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }
            if (!_popupStack.Remove(page))
            {
                throw new InvalidOperationException("The popup has not been pushed or has been removed already.");
            }
            page.SendDisappearingAnimationBegin();
            var navigation = Navigation;
            if (navigation.ModalStack.Contains(page))
            {
                var above = new Stack<Page>();
                while (navigation.ModalStack.Last() != page)
                {
                    above.Push(await navigation.PopModalAsync(false));
                }
                await navigation.PopModalAsync(animate);
                while (above.Count > 0)
                {
                    await navigation.PushModalAsync(above.Pop(), false);
                }
            }
            page.SendDisappearing();
            page.SendDisappearingAnimationEnd();
        }
    }
}
