using System;
using LANBEREX.IDM.Mobile.ViewModel.Content.Extensions;

namespace LANBEREX.IDM.Mobile.ViewModel
{
    internal class ConnectivityFlag
    {
        public static bool ShowMessage = true;

        public ConnectivityFlag() { }
    }
    /// <summary>
    /// An abstract base type for screens not managed in the main shell context pages, like
    /// accessing content
    /// </summary>
    public abstract class BaseBottomlessViewModel : BaseBDViewModel
    {
        /// <summary>
        /// A null tab means no bottom tab is highlighted while this screen shows.
        /// </summary>
        public override Type ActiveBottomTab => null;

        public BaseBottomlessViewModel() : base() { }
    }
}
