/*
 * Shows a popup list whose rows come from the view model's ListItems and whose taps run
 * ListItemSelectedCommand. Each time the page appears, it rebuilds the popup template without the
 * default animation and wires the list. It then shows or hides the OK label to match IsOkUsed,
 * both at that point and whenever IsOkUsed later changes.
 */
using LANBEREX.IDM.Mobile.ViewModel.Popup;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListModalPage : OkCancelModalPage<ListModalViewModel>
    {
        public ListModalPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This runs on every appearance. The BindingContext null check sets the bindings up only
        /// once, while ItemsSource is reassigned to the current ListItems each time.
        /// </summary>
        void Initialize()
        {
            ConfigureTemplate(false);
            if (listView.BindingContext == null)
            {
                listView.BindingContext = ViewModel;
                listView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "ListItems");
                listView.SetBinding(Components.BDListView.ItemTappedCommandProperty, "ListItemSelectedCommand");
            }
            listView.ItemsSource = ViewModel.ListItems;
            UpdateOkButton();
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            Initialize();
        }

        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);
            // The base call has already refreshed title, messages and button pieces; this adds the
            // IsOkUsed case, which the base handler does not watch.
            if (e.PropertyName == "IsOkUsed")
            {
                UpdateOkButton();
            }
        }

        void UpdateOkButton()
        {
            if (ViewModel.IsOkUsed)
            {
                controlTemplate.SetRightButton(this, ViewModel.OkLabel, ViewModel.OkCommand);
            }
            else
            {
                // A null label keeps OkCommand attached to the right button but shows no OK text.
                controlTemplate.SetRightButton(this, null, ViewModel.OkCommand);
            }
        }
    }
}
