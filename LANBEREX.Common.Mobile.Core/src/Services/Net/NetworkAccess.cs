/*
 * Levels of network access, from Unknown (zero) to Internet.
 */
namespace LANBEREX.Common.Mobile.Core.Services.Net
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet,
    }
}
