using System;
using LANBEREX.Docstore.Content;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using GalaSoft.MvvmLight.Views;

namespace LANBEREX.IDM.Mobile.ViewModel.Engagement
{
    /// <summary>
    /// ViewModel for Engagement Page 
    /// </summary>
    public class PromoStarterViewModel : BaseStarterViewModel
    {
        private Starter _promo;

        /// <summary>
        /// Promo Clicked
        /// </summary>
        public ExclusiveAsyncCommand<Starter> PromoStarterTappedCommand { get; set; }

        /// <summary>
        /// Populated value from poll
        /// </summary>
        public Starter Promo { get { return _promo; } set { _promo = value; RaisePropertyChanged(nameof(Promo)); } }

        /// <summary>
        /// Default (Constructor)
        /// </summary>
        public PromoStarterViewModel() :
            base()
        {
            PromoStarterTappedCommand = new ExclusiveAsyncCommand<Starter>(LinkToPromo);
        }

        private async System.Threading.Tasks.Task LinkToPromo(Starter starter)
        {
            // A null tap is ignored here, before the base handler is reached.
            if (starter == null) return;

            //Handle starter pressed
            await HandleStarterPressed(starter);
        }

        /// <summary>
        /// Extended method that logs analytics for the starter clicked event
        /// </summary>
        /// <param name="starter"></param>
        /// <param name="analyticsEvent"></param>
        protected override void TrackStarterAnalytics(Starter starter, string analyticsEvent)
        {
            //Insight clicks from this view are tracked as promo clicks
            if (analyticsEvent == "Insight - Clicked")
            {
                analyticsEvent = "Promo - Clicked";
            }

            base.TrackStarterAnalytics(starter, analyticsEvent);
        }
    }
}
