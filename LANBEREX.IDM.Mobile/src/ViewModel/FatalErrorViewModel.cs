/*
 * Backs a fatal error page and adds no state or behaviour.
 */
using LANBEREX.IDM.Mobile.Services.Data;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    public class FatalErrorViewModel : BaseBottomlessViewModel
    {
        public FatalErrorViewModel() : base()
        { }
    }
}
