/*
 * The range update page's view model adds nothing to BGRangeViewModelBase and relies entirely on
 * its behaviour.
 */
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;

namespace LANBEREX.IDM.Mobile.ViewModel.BGRange
{
    public class BGRangeUpdatePageViewModel : BGRangeViewModelBase
    {
        public BGRangeUpdatePageViewModel() : base()
        {
            
        }
    }
}
