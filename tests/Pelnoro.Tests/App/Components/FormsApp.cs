using System.Threading.Tasks;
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
        static Application _application;

        public static Task Start() => MainLoop.Run(() =>
        {
            Forms.Init(global::Android.App.Application.Context, null);
            if (_application == null || Application.Current != _application)
            {
                _application = new Application();
                // BaseStyles joins once 008 is in the build
                Application.Current = _application;
            }
        });
    }

    /// <summary>
    /// The tests that set Application.Current run one at a time.
    /// </summary>
    [CollectionDefinition("Forms application")]
    public class FormsApplicationCollection
    {
    }
}
