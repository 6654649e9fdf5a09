namespace LANBEREX.IDM.Mobile.ViewModel.BGRange
{
    /// <summary>
    /// The target range editor that BGRangeView shows; behaviour comes entirely from
    /// BGRangeViewModelBase.
    /// </summary>
    public class BGRangeViewModel : BGRangeViewModelBase
    {
        public BGRangeViewModel() : base()
        {
        }
    }
}
