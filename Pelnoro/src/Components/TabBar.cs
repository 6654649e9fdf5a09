/*
 * Builds a one-row tab strip. SetTabItems stores the items, and Update rebuilds a Grid with one
 * equal-width column and one TabBarCell per item, selecting the first. A tap travels from a cell's
 * gesture recognizer to TabBarCell.Tapped and then to TabBar.OnTapped. TabBar.OnTapped marks only
 * that cell as selected before raising TabBar.Tapped with the cell's item. Selection lives only in
 * each cell's indicator visibility, which GetSelectedItem reads back.
 */
using System;
using System.Collections.Generic;

using LANBEREX.Common.Mobile.Effects.Touch;
using LANBEREX.IDM.Mobile.Utils;

using Xamarin.Forms;

namespace Pelnoro.Components
{
    public class TabBar : ContentView
    {
        protected Grid gridLayout;

        /// <summary>
        /// Source list for Update; TabCells holds the cells built from it in the same order.
        /// </summary>
        protected List<TabItem> TabItems;

        protected List<TabBarCell> TabCells;

        public TabBar()
        {
            TabItems = new List<TabItem>();
            TabCells = new List<TabBarCell>();

            Content = gridLayout = new Grid();
        }

        public event EventHandler<TabTappedArgs> Tapped;

        /// <summary>
        /// The sender is the cell that raised TabBarCell.Tapped. Exactly that cell is selected and
        /// every other cell is cleared before subscribers hear about the tap.
        /// </summary>
        protected virtual void OnTapped(Object sender, TabTappedArgs e)
        {
            foreach (TabBarCell cell in TabCells)
            {
                if (cell == sender)
                {
                    cell.Selected = true;
                }
                else
                {
                    cell.Selected = false;
                }
            }
            Tapped?.Invoke(this, e);
        }

        public void SetTabItems(List<TabItem> tabItems)
        {
            TabItems.Clear();
            TabItems.AddRange(tabItems);
            Update();
        }

        /// <summary>
        /// Returns the first selected cell's item. Before any Update has built cells, a placeholder
        /// with NavigationConstant "Unknown" comes back.
        /// </summary>
        public TabItem GetSelectedItem()
        {
            foreach (TabBarCell cell in TabCells)
            {
                if (cell.Selected)
                {
                    return cell.TabItem;
                }
            }
            return new TabItem("", "Unknown");
        }

        protected void Update()
        {
            // Each check logs through Logging.Assert and aborts the rebuild when the main page has
            // no width yet or there are no items. The old layout is left intact in that case.
            if (!Logging.Assert(Application.Current.MainPage.Width > 0, "Main page width not set") ||
                !Logging.Assert(TabItems != null, "Tab Items was null") ||
                !Logging.Assert(TabItems.Count > 0, "Tab Items was empty")) return;

            gridLayout.RowDefinitions.Clear();
            gridLayout.ColumnDefinitions.Clear();
            gridLayout.Children.Clear();
            // Old cells are discarded so that TabCells matches the new grid one-to-one.
            TabCells.Clear();

            RowDefinition row = new RowDefinition();
            // The whole bar uses a fixed row height of 40 units.
            row.Height = 40;

            gridLayout.ColumnSpacing = 0;
            gridLayout.RowDefinitions.Add(row);

            for (int i = 0; i < TabItems.Count; i++)
            {
                gridLayout.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(Application.Current.MainPage.Width / TabItems.Count, GridUnitType.Absolute)
                });

                TabItem tabItem = TabItems[i];
                TabBarCell cell = new TabBarCell
                {
                    TabItem = tabItem
                };
                cell.Tapped += OnTapped;

                TabCells.Add(cell);

                gridLayout.Children.Add(cell, i, 0);

                // The first tab starts selected after every rebuild, so any previous selection is
                // lost.
                if (i == 0) cell.Selected = true;
            }
        }
    }


    /// <summary>
    /// A value type: DisplayName is the label text, and NavigationConstant travels with the tap for
    /// the subscriber to use.
    /// </summary>
    public struct TabItem
    {
        public string DisplayName;
        public string NavigationConstant;

        public TabItem(String DisplayName, String NavigationConstant)
        {
            this.DisplayName = DisplayName;
            this.NavigationConstant = NavigationConstant;
        }
    }

    public class TabTappedArgs : EventArgs
    {
        public TabItem TabItem;

        public TabTappedArgs(TabItem tabItem)
        {
            this.TabItem = tabItem;
        }
    }

    public class TabBarCell : AbsoluteLayout
    {
        public BDLabel label;
        public BoxView selectionIndicator;

        public TabBarCell()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;

            label = new BDLabel();
            label.VerticalOptions = LayoutOptions.Center;
            label.HorizontalOptions = LayoutOptions.Center;
            label.HorizontalTextAlignment = TextAlignment.Center;
            label.VerticalTextAlignment = TextAlignment.Center;
            label.TextColor = (Color)Application.Current.Resources["DefaultTextColor"];
            label.FontSize = Utils.ResourceUtil.GetPlatformAdjustedValue<double>("Header5StyleFontSize");
            AbsoluteLayout.SetLayoutFlags(label, AbsoluteLayoutFlags.All);
            // Proportional bounds make the label cover 99% of the cell.
            AbsoluteLayout.SetLayoutBounds(label, new Rectangle(0, 0, .99, .99));


            Children.Add(label);

            selectionIndicator = new BoxView();
            selectionIndicator.Color = (Color)Application.Current.Resources["Primary2Color"];
            AbsoluteLayout.SetLayoutFlags(selectionIndicator, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
            // The indicator is centred horizontally (x 0.5) and pinned to the bottom (y 1). It is
            // 80% of the cell wide and a fixed 3 units tall, since height is the only
            // non-proportional part.
            AbsoluteLayout.SetLayoutBounds(selectionIndicator, new Rectangle(0.5, 1, .8, 3));
            selectionIndicator.IsVisible = false;

            Children.Add(selectionIndicator);

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnTapped;
            GestureRecognizers.Add(tapGestureRecognizer);
        }

        public event EventHandler<TabTappedArgs> Tapped;
        protected virtual void OnTapped(Object sender, EventArgs e)
        {
            // Wraps the current item so that TabBar.OnTapped receives this cell as sender and its
            // item in the arguments.
            this.Tapped?.Invoke(this, new TabTappedArgs(tabItem));
        }

        TabItem tabItem;
        public TabItem TabItem
        {
            get => tabItem;
            set
            {
                tabItem = value;
                // Setting the item also updates the label, so the text always matches the stored
                // item.
                label.Text = value.DisplayName;
            }
        }

        public bool Selected
        {
            // Selection state is simply the indicator's visibility; there is no separate field.
            get => selectionIndicator.IsVisible;
            set
            {
                selectionIndicator.IsVisible = value;
            }
        }

    }
}
