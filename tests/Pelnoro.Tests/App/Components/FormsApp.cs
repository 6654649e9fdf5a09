using System;
using System.Threading.Tasks;
using Pelnoro.Branding.Styles;
using Pelnoro.Tests.Droid;
using Xamarin.Forms;
using Xunit;

namespace Pelnoro.Tests.App.Components
{
    /// <summary>
    /// Forms on the Android stand-in's headless platform, with an application holding the app's
    /// BaseStyles, as the components find it in the app.
    /// </summary>
    static class FormsApp
    {
        /// <summary>
        /// Waits, up to five seconds, for what the main loop's animations and posts bring about.
        /// </summary>
        public static async Task Until(Func<bool> condition)
        {
            for (var waited = 0; !condition(); waited += 20)
            {
                Assert.True(waited < 5000, "timed out");
                await Task.Delay(20);
            }
        }

        static Application _application;

        public static Task Start() => MainLoop.Run(() =>
        {
            Forms.Init(global::Android.App.Application.Context, null);
            if (_application == null || Application.Current != _application)
            {
                _application = new Application();
                _application.Resources.MergedDictionaries.Add(new BaseStyles());
                Application.Current = _application;
            }
        });
    }
}
