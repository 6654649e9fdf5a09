/*
 * Drives an expandable goal history list. Navigation hands in a list of GoalHistoryHeader objects,
 * which fill one flat observable collection. Tapping a header inserts its GoalHistoryItem children
 * directly beneath it, or removes them again. Each header's IsSelected flag records whether its
 * children are currently shown, and ItemTapped relies on it to decide which way to toggle.
 */
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Docstore.Mobile;
using LANBEREX.IDM.Mobile.Config;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.Goals;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using LANBEREX.IDM.Mobile.Messages;
using System;

namespace LANBEREX.IDM.Mobile.ViewModel.Goals
{
    public class GoalHistoryViewModel : BaseGoalsViewModel
    {
        /// <summary>
        /// Holds headers and, while a header is expanded, its child items interleaved right after
        /// it in display order.
        /// </summary>
        public ObservableCollection<Object> GoalHistory { get; set; }

        public ExclusiveRelayCommand<Object> ItemTappedCommand { get; private set; }

        public GoalHistoryViewModel()
        {
            GoalHistory = new ObservableCollection<Object>();
            ItemTappedCommand = new ExclusiveRelayCommand<Object>(ItemTapped);
        }

        public override void OnNavigationStarted(object param)
        {
            base.OnNavigationStarted(param);

            // Collection changes are marshalled onto the main thread; a parameter that is not a
            // List<GoalHistoryHeader> leaves the collection as it was.
            IoCRegistry.Locate<IThreadService>().InvokeOnMainThread(() =>
            {
                if (param is List<GoalHistoryHeader>)
                {
                    // OrderBy on a bool puts inactive goals (false) before active ones, and the
                    // stable sort keeps the given order within each group. The list is cleared
                    // first, so a visit shows only the headers it is given.
                    GoalHistory.Clear();
                    foreach (var item in (param as List<GoalHistoryHeader>).OrderBy(x => x.IsGoalActive))
                    {
                        GoalHistory.Add(item);
                    }
                }
            });
        }

        /// <summary>
        /// Taps on anything other than a header, including child items, do nothing.
        /// </summary>
        public void ItemTapped(Object item)
        {

           if(item is GoalHistoryHeader)
            {
                var historyHeader = item as GoalHistoryHeader;
                if(historyHeader.IsSelected == false)
                {
                    var index = GoalHistory.IndexOf(item);                   
                    // Inserting from the last child backwards, each at index + 1, leaves them in
                    // list order under the header: for children a, b, c the inserts give c, then b
                    // c, then a b c.
                    for (var i = historyHeader.HistoryItems.Count - 1; i >= 0; i--)
                    {
                        GoalHistory.Insert(index + 1, historyHeader.HistoryItems[i]);
                    }
                    historyHeader.IsSelected = true;
                }
                else
                {
                    // Children are removed by reference, so this relies on HistoryItems holding
                    // the same instances that were inserted on expand.
                    for (var i = 0; i < historyHeader.HistoryItems.Count; i++)
                    {
                        GoalHistory.Remove(historyHeader.HistoryItems[i]);
                    }
                    historyHeader.IsSelected = false;
                }
            }
        }
    }

	/// <summary>
	/// One row per goal in the history list; IsSelected is the expanded flag that ItemTapped flips.
	/// </summary>
	public class GoalHistoryHeader : ObservableObject
	{
		private bool _isSelected;
		private string _title;
		private string _subtitle;
		private string _iconSource;
		private double _percentComplete;
		private List<GoalHistoryItem> _historyITems;
		private bool _isGoalActive;
		private string _goalType;

		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				_isSelected = value;
				RaisePropertyChanged(nameof(IsSelected));
			}
		}
		public string Title
		{
			get { return _title; }
			set
			{
				_title = value;
				RaisePropertyChanged(nameof(Title));
			}
		}
		public string Subtitle
		{
			get { return _subtitle; }
			set
			{
				_subtitle = value;
				RaisePropertyChanged(nameof(Subtitle));
			}
		}
		public string IconSource
		{
			get { return _iconSource; }
			set
			{
				_iconSource = value;
				RaisePropertyChanged(nameof(IconSource));
			}
		}
		public double PercentComplete
		{
			get { return _percentComplete; }
			set
			{
				_percentComplete = value;
				RaisePropertyChanged(nameof(PercentComplete));
			}
		}
		/// <summary>
		/// Child rows inserted beneath the header when it is expanded; ItemTapped reads this list
		/// without a null check, so a tappable header needs a list here.
		/// </summary>
		public List<GoalHistoryItem> HistoryItems
		{
			get { return _historyITems; }
			set
			{
				_historyITems = value;
				RaisePropertyChanged(nameof(HistoryItems));
			}
		}
		public bool IsGoalActive
		{
			get { return _isGoalActive; }
			set
			{
				_isGoalActive = value;
				RaisePropertyChanged(nameof(IsGoalActive));
			}
		}
		public string GoalType
		{
			get { return _goalType; }
			set
			{
				_goalType = value;
				RaisePropertyChanged(nameof(GoalType));
			}
		}
	}

	/// <summary>
	/// A child row shown under a header, separate from the docstore type of the same name.
	/// </summary>
	public class GoalHistoryItem : ObservableObject
	{
		private string _title;
		private int _completedCount;
		private string _goalTitle;

		public string Title
		{
			get { return _title; }
			set
			{
				_title = value;
				RaisePropertyChanged(nameof(Title));
			}
		}
		public int CompletedCount
		{
			get { return _completedCount; }
			set
			{
				_completedCount = value;
				RaisePropertyChanged(nameof(CompletedCount));
			}
		}
		public string GoalTitle
		{
			get { return _goalTitle; }
			set
			{
				_goalTitle = value;
				RaisePropertyChanged(nameof(GoalTitle));
			}
		}
	}
}
