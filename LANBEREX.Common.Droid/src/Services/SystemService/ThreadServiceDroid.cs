using System;
using Android.OS;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using Xamarin.Essentials;

namespace LANBEREX.Common.Droid.Services.SystemService
{
    /// <summary>
    /// Runs work on Android's main looper; closing the app finishes its activities.
    /// </summary>
    public class ThreadServiceDroid : IThreadService
    {
        private readonly Handler _mainHandler = new Handler(Looper.MainLooper);

        public void CloseApplication()
        {
            Platform.CurrentActivity?.FinishAffinity();
        }

        public void InvokeOnMainThread(Action action)
        {
            _mainHandler.Post(action);
        }
    }
}
