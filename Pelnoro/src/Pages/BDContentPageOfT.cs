/*
 * Resolves a view model of type T from IoCRegistry before the non-generic base is built, and
 * exposes it as a typed ViewModel property.
 */
using LANBEREX.IDM.Mobile.ViewModel;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.Common.Mobile.Utils;
using Xamarin.Forms;

namespace Pelnoro.Pages
{
    public abstract class BDContentPage<T> : BDContentPage
        where T : BaseBDViewModel
    {
        public BDContentPage() : this(true, Color.White) { }

        public BDContentPage(bool showTopNav, Xamarin.Forms.Color topNavBackgroundColor, bool topMarginForFullPage = false)
            : base(LocateViewModel(), showTopNav, topNavBackgroundColor, topMarginForFullPage)
        {
        }

        private static T LocateViewModel()
        {
            // If T is not yet registered, it is registered and located again.
            var viewModel = IoCRegistry.Locate<T>(false, false);
            if (viewModel == null)
            {
                IoCRegistry.Register<T>();
                viewModel = IoCRegistry.Locate<T>(true, false);
            }
            return viewModel;
        }

        public new T ViewModel
        {
            // Assumes the base ViewModel still holds a T; setting another type would make this
            // cast fail.
            get => (T)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}
