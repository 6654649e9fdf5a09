/*
 * Lifecycle contract: AppStateManagerState lists the states, and IAppStateManager exposes one hook
 * per app event (init, start, resume, sleep), the current state and a StateChanged event. It also
 * covers session reset, user data storage setup, a US region check, unsubscribing from
 * connectivity changes, and flags recording whether each sub-onboarding flow has been shown.
 */
using System;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Services.FeatureFlag;
using LANBEREX.Docstore;
using LANBEREX.IDM.Mobile.Config;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Services.AsyncInitialization;
using LANBEREX.IDM.Mobile.Services.Auth;
using LANBEREX.IDM.Mobile.Services.Camera;
using LANBEREX.IDM.Mobile.Services.Content;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Extensions.Logging;

namespace LANBEREX.IDM.Mobile
{
    public enum AppStateManagerState
    {
        Uninitialized,
        Error,
        Initialized,
        Started,
        Paused,
        Resumed
    }

    public interface IAppStateManager
    {
        /// <summary>
        /// The hooks return Tasks, so callers can await each lifecycle step before the next one
        /// starts.
        /// </summary>
        Task OnAppInit();

        Task OnAppStart();

        Task OnAppResume();

        Task OnAppSleep();

        void ResetSession();

        bool HasInitializedDataStorage();

        bool IsUS();

        AppStateManagerState GetState();

        event EventHandler<AppStateEventArgs> StateChanged;

        /// <summary>
        /// Returns a success flag; the argument chooses whether a slow-connection dialog may be
        /// shown.
        /// </summary>
        Task<bool> InitUserDataStorage(bool showSlowConnectionDialog);

        /// <summary>
        /// Unsubscribe connecitivtyChange event
        /// </summary>
        void UnSubscribeConectivityChange();

        bool AreDeviceAndAppServicesInitialized { get; set; }

        /// <summary>
        /// Whether each sub onboarding has been shown; the settings reset clears them.
        /// </summary>
        bool IsNutritionOnBoardingDisplayed { get; set; }

        bool IsVisionOnBoardingDisplayed { get; set; }

        bool IsHealthMeasurementOnBoardingDisplayed { get; set; }

        bool IsHeartHealthOnBoardingDisplayed { get; set; }
    }
}
