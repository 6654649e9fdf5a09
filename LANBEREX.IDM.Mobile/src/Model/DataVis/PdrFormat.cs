using GalaSoft.MvvmLight;

namespace LANBEREX.IDM.Mobile.Model.DataVis
{
    /// <summary>
    /// A report file format offered for a data report (PDF, CSV); the selected one is marked.
    /// </summary>
    public class PdrFormat : ObservableObject
    {
        private bool _isSelected;

        public PdrFormat(string label, bool isSelected)
        {
            Label = label;
            _isSelected = isSelected;
        }

        public string Label { get; }

        public bool IsSelected { get => _isSelected; set => Set(ref _isSelected, value); }
    }
}
