/*
 * Modal that shows a list of items the user can toggle. On navigation the items, an OK-button mode
 * and a minimum selection count come from the parameter object. Each tap flips an item's selection
 * and recounts, and without an OK button the tap itself tries to close the modal. Closing is
 * allowed only once the minimum is met. On close, the selected items go back in the
 * ModalResultMessage unless the result is Negative.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using GalaSoft.MvvmLight;

namespace LANBEREX.IDM.Mobile.ViewModel.Popup
{
    public class ListModalViewModel : OkCancelModalViewModal
    {

        /// <summary>
        /// When false, there is no separate OK step and every tap attempts to close the modal at
        /// once.
        /// </summary>
        private bool _isOkUsed;

        public bool IsOkUsed
        {
            get
            {
                return _isOkUsed;
            }
            set
            {
                Set(() => IsOkUsed, ref _isOkUsed, value);
            }
        }

        private int _minNumberSelected = 1;

        public int MinNumberSelected
        {
            get
            {
                return _minNumberSelected;
            }
            set
            {
                Set(() => MinNumberSelected, ref _minNumberSelected, value);
            }
        }

        /// <summary>
        /// Recomputed after every tap from the items' IsSelected flags.
        /// </summary>
        private int _currentNumberSelected;

        public int CurrentNumberSelected
        {
            get
            {
                return _currentNumberSelected;
            }
            set
            {
                Set(() => CurrentNumberSelected, ref _currentNumberSelected, value);
            }
        }

        /// <summary>
        /// One row of the list. Object carries the caller's payload, and the selected items,
        /// payload included, are returned in the result message.
        /// </summary>
        public class ListModalItem : ObservableObject
        {

            private string _text;
            private string _imageSource;
            private object _object;
            private bool _isSelected;

            public string Text
            {
                get
                {
                    return _text;
                }
                set
                {
                    Set(() => Text, ref _text, value);
                }
            }

            public string ImageSource
            {
                get
                {
                    return _imageSource;
                }
                set
                {
                    Set(() => ImageSource, ref _imageSource, value);
                }
            }

            public object Object
            {

                get
                {
                    return _object;
                }
                set
                {
                    Set(() => Object, ref _object, value);
                }

            }

            public bool IsSelected
            {

                get
                {
                    return _isSelected;
                }
                set
                {
                    Set(() => IsSelected, ref _isSelected, value);
                }

            }

        }

        public ExclusiveRelayCommand<ListModalItem> ListItemSelectedCommand { get; private set; }

        /// <summary>
        /// A public field rather than a property. The same collection instance is reused across
        /// navigations, and only its contents are replaced.
        /// </summary>
        public ObservableCollection<ListModalItem> ListItems = new ObservableCollection<ListModalItem>();

        public ListModalViewModel()
        {
            ListItemSelectedCommand = new ExclusiveRelayCommand<ListModalItem>(OnListItemSelected);
        }

        public override void OnNavigationStarted(object parameters)
        {
            base.OnNavigationStarted(parameters);

            if (!(parameters is ListModalVmParameter listParameters)) return;
            ListItems.ReplaceAllItems(listParameters.ListItems);
            // Both values are taken from the parameter on each navigation; MinNumberToSelect
            // defaults to 1 when the caller leaves it unset.
            IsOkUsed = listParameters.EnableOkButton;
            MinNumberSelected = listParameters.MinNumberToSelect;
        }

        private void OnListItemSelected(ListModalItem listItem)
        {

            // Example with MinNumberSelected 2 and IsOkUsed false: the first tap gives a count of
            // 1, so OnOkCommand does nothing. A tap on a second item gives 2 and closing proceeds.
            // Tapping a selected item deselects it and lowers the count.
            listItem.IsSelected = !listItem.IsSelected;

            CurrentNumberSelected = GetSelectedObjects()?.Count()??0;

            if (!IsOkUsed)
            {
                OnOkCommand();
            }

        }

        /// <summary>
        /// A lazy query, so it reflects the flags at the moment it is enumerated.
        /// </summary>
        private IEnumerable<ListModalItem> GetSelectedObjects()
        {

            return ListItems.Where(li => li.IsSelected);

        }

        protected override void OnOkCommand()
        {

            // This gate applies both to the OK button and to auto-close on tap. With a minimum of
            // 0, closing always proceeds, even with nothing selected.
            if (CurrentNumberSelected >= MinNumberSelected)
            {
                base.OnOkCommand();
            }

        }

        protected override void Exit(ModalResultMessage.ModalResultStatus result)
        {

            List<ListModalItem> list = null;

            // A Negative result sends a null list. Positive and Neutral results send a snapshot of
            // the items selected at exit time.
            if (result != ModalResultMessage.ModalResultStatus.Negative)
            {

                list = GetSelectedObjects()?.ToList();

            }

            ModalResultMessage message = new ModalResultMessage(result, list);
            messageQueue.Send(message);
            navigationService.GoBackModal();

        }

        public class ListModalVmParameter : OkCancelModalVmParameter
        {

            public bool EnableOkButton { get; set; }
            /// <summary>
            /// These defaults mean a caller who sets only some members still requires one selection
            /// and supplies an empty item list.
            /// </summary>
            public int MinNumberToSelect { get; set; } = 1;
            public List<ListModalItem> ListItems { get; set; } = new List<ListModalItem>();

        }

    }
}
