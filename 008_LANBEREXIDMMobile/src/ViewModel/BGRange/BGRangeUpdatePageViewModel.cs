using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Model.BGRange;

namespace LANBEREX.IDM.Mobile.ViewModel.BGRange
{
    /// <summary>
    /// Adds nothing to the base; behaviour comes entirely from BGRangeViewModelBase.
    /// </summary>
    public class BGRangeUpdatePageViewModel : BGRangeViewModelBase
    {
        public BGRangeUpdatePageViewModel() : base()
        {
            
        }
    }
}
