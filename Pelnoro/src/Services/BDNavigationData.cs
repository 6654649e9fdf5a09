/*
 * Carries one queued navigation step (page key, animation flag, parameter) for chained navigation.
 */
using LANBEREX.IDM.Mobile.Services;

namespace Pelnoro.Services
{
    public class BDNavigationData
    {
        public string PageKey;
        public bool Animate;
        public object Param;
    }
}
