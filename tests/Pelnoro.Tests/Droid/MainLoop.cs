using System;
using System.Threading.Tasks;

namespace Pelnoro.Tests.Droid
{
    /// <summary>Runs test code on the Android main loop, where the app's UI code runs.</summary>
    static class MainLoop
    {
        public static Task Run(Action action) => Run(() => { action(); return Task.CompletedTask; });

        public static Task Run(Func<Task> action)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Android.App.Application.SynchronizationContext.Post(async _ =>
            {
                try
                {
                    await action();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }, null);
            // A main loop blocked for good fails the test instead of hanging the run.
            return done.Task.WaitAsync(TimeSpan.FromMinutes(1));
        }
    }
}
