/*
 * Describes one row of the goals home list: text, icons, a command to run and an arbitrary extra
 * payload, plus a link back to the GoalsHomeViewModel that owns it. Only Description,
 * AdditionalData and ViewModel raise change notifications. The remaining auto-properties do not,
 * so changes made to them after binding are not pushed to the view.
 */
using System;
using System.Windows.Input;
using LANBEREX.Docstore.Content;
using GalaSoft.MvvmLight;

namespace LANBEREX.IDM.Mobile.ViewModel.Goals
{
    public class GoalListItemModel : ObservableObject
    {
        string _description;
        object _additionalData;
        GoalsHomeViewModel _viewModel;

        public ItemType Type { get; set; }

        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                RaisePropertyChanged(nameof(Description));
            }
        }

        public string Subtext { get; set; }
        public string ActionText { get; set; }
        public ICommand Command { get; set; }
        public string IconSource { get; set; }

        public Object AdditionalData
        {
            get { return _additionalData; }
            set
            {
                _additionalData = value;
                RaisePropertyChanged(nameof(AdditionalData));
            }
        }

        public string SecondaryIconSource { get; set; }

		public GoalsHomeViewModel ViewModel
		{
			get { return _viewModel; }
			set
			{
				_viewModel = value;
				RaisePropertyChanged(nameof(ViewModel));
			}
		}
	}
}
