/*
 * Shows one status icon in a goal-history list cell, chosen by whether the bound item's daily
 * status succeeded. The icon is rebuilt when the cell gets a new item and again whenever that item
 * raises a change for AdditionalData.
 */
using System;
using LANBEREX.IDM.Mobile.ViewModel.Goals;
using LANBEREX.IDM.Mobile.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.ComponentModel;
using GalaSoft.MvvmLight;
using LANBEREX.Docstore.Content;

namespace Pelnoro.Components.Goals.ViewCells
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ExpandedHistoryViewCell : ViewCell
	{
		public ExpandedHistoryViewCell()
		{
            InitializeComponent();
            BindingContextChanged += OnBindingContextChanged;
		}

        void OnBindingContextChanged(object sender, EventArgs e)
        {
            if (BindingContext == null)
                return;

            if (!(BindingContext is GoalListItemModel item))
                return;

            // Subscribing keeps the icon in step with later AdditionalData changes on this item,
            // not only the value present at binding time.
            item.PropertyChanged += OnPropertyChanged;
            Update();
        }

        protected void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(GoalListItemModel.AdditionalData))
            {
                this.Update();
            }
        }

        protected void Update()
        {
            if (!(BindingContext is GoalListItemModel item))
                return;

            Logging.Assert(item.ViewModel != null, "View model must be set");

            // A fresh image is built on each update and then replaces whatever checkHolder held,
            // so the cell shows a single icon.
            var icon = new BDImage();
            icon.HeightRequest = 20;

            // Success shows a check mark; otherwise a back arrow is used.
            if ((item.AdditionalData as DailyStatusViewModel).Success)
            {
                icon.AutomationId = "GoalSuccessIcon";
                icon.Source = "md_check.svg";
                icon.HeightRequest = 12;
                icon.WidthRequest = 17;
            }
            else
            {
                icon.AutomationId = "GoalActionIcon";
                icon.Source = "md_arrow_back.svg";
                // Turning the back arrow 180 degrees makes it point forward.
                icon.Rotation = 180;
                icon.TintColor = (Color)Application.Current.Resources["Accent4Color"];
                icon.HeightRequest = 14;
                icon.WidthRequest = 20;
            }

            checkHolder.Children.Clear();
            checkHolder.Children.Add(icon);
        }
	}
}
