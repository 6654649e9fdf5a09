using System.IO;
using Android.App;
using LANBEREX.Common.Mobile.Core.Services.SystemService;

namespace LANBEREX.Common.Droid.Services.SystemService
{
    /// <summary>
    /// Fonts are shipped as assets of the app.
    /// </summary>
    public class FontRetrievalService : IFontRetrievalService
    {
        public Stream GetFontStream(string name)
        {
            return Application.Context.Assets.Open(name);
        }
    }
}
