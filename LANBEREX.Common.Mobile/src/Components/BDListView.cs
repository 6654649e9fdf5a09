/*
 * Extends the list view so that taps and selections run bound commands instead of needing event
 * handlers. Both constructors subscribe the two handlers. Each handler picks a parameter and runs
 * its command when CanExecute allows, then clears SelectedItem so the row does not stay
 * highlighted.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace LANBEREX.Common.Mobile.Components
{
    public class BDListView: ListView
    {
        public static BindableProperty ItemTappedCommandProperty = BindableProperty.Create(
            nameof(ItemTappedCommand),
            typeof(ICommand),
            typeof(BDListView),
            null,
            defaultBindingMode: BindingMode.TwoWay);

        public static BindableProperty ItemTappedCommandParameterProperty = BindableProperty.Create(
            nameof(ItemTappedCommandParameter),
            typeof(object),
            typeof(BDListView),
            null,
            defaultBindingMode: BindingMode.TwoWay);

        public static BindableProperty ItemSelectedCommandProperty = BindableProperty.Create(
            nameof(ItemSelectedCommand),
            typeof(ICommand),
            typeof(BDListView),
            null,
            defaultBindingMode: BindingMode.TwoWay);

        public BDListView()
        {
            Init();
        }

        public BDListView(ListViewCachingStrategy cachingStrategy)
            : base(cachingStrategy)
        {
            Init();
        }

        /// <summary>
        /// Called from both constructors, so a list built with either caching strategy gets the
        /// handlers.
        /// </summary>
        private void Init()
        {
            ItemTapped += OnItemTapped;
            ItemSelected += OnItemSelected;
        }

        public ICommand ItemTappedCommand
        {
            get { return (ICommand)GetValue(ItemTappedCommandProperty); }
            set { SetValue(ItemTappedCommandProperty, value); }
        }

        public object ItemTappedCommandParameter
        {
            get { return GetValue(ItemTappedCommandParameterProperty); }
            set { SetValue(ItemTappedCommandParameterProperty, value); }
        }

        public ICommand ItemSelectedCommand
        {
            get { return (ICommand)GetValue(ItemSelectedCommandProperty); }
            set { SetValue(ItemSelectedCommandProperty, value); }
        }

        protected virtual void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // An explicit parameter wins. Otherwise a tapped VisualElement yields its
            // BindingContext, and any other item is passed as it is: a tapped string "A" becomes
            // the parameter "A".
            var param = this.ItemTappedCommandParameter ??
            (e?.Item as VisualElement)?.BindingContext ?? e?.Item;

            if (param == null)
                return;

            if (this.ItemTappedCommand != null && this.ItemTappedCommand.CanExecute(param))
            {
                this.ItemTappedCommand.Execute(param);
                // When CanExecute returns false, the command is skipped and the selection is kept.
                SelectedItem = null;
            }
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem in either handler raises ItemSelected again with a null item,
            // and this return stops that second event from reaching the command.
            if (e?.SelectedItem == null)
                return;

            if (this.ItemSelectedCommand != null && this.ItemSelectedCommand.CanExecute(e.SelectedItem))
            {
                this.ItemSelectedCommand.Execute(e.SelectedItem);
                SelectedItem = null;
            }
        }
    }
}
