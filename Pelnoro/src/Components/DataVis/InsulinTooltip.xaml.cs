/*
 * Rebuilds the insulin tooltip every time its binding fires, turning each entry of the bound
 * point's ToolTipData into one grid column. Each column has a colour dot and name in row 0, the
 * value in row 1 and the units text in row 2. Before adding columns, it estimates the tooltip's
 * total width from the grid padding, spacing and measured name widths. If that estimate is wider
 * than the main page less a 60-unit margin, the columns split the remaining width equally;
 * otherwise each column sizes itself automatically.
 */
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using Fentavio.Diabetes.Mobile.DataVis.Interactions;
using Pelnoro.Components.DataVis.Model;
using Pelnoro.Utils;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components.DataVis
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InsulinTooltip : ViewCell
    {
        public InsulinTooltip()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing until the grid has a binding context, which is expected to be an
        /// InsulinDataPoint whose ToolTipData list is already filled.
        /// </summary>
        protected void OnBinding(Object sender, EventArgs e)
        {
            if (gridLayout.BindingContext == null) return;

            var dataPoint = gridLayout.BindingContext as InsulinDataPoint;

            // Old columns and children are removed first, so a rebind replaces the previous
            // entries instead of adding to them.
            gridLayout.ColumnDefinitions.Clear();
            gridLayout.Children.Clear();
            var textSizeService = IoCRegistry.Locate<ITextSizeService>();
            // Fixed width apart from the names, as written here. With padding 10 and 10, spacing 6
            // and 3 entries: 20 + (6*3 - 1) + 4*3 = 49.
            double baseWidth = gridLayout.Padding.Left + gridLayout.Padding.Right + (gridLayout.ColumnSpacing * dataPoint.ToolTipData.Count - 1) + (4 * dataPoint.ToolTipData.Count);
            var preWidth = baseWidth;
            for (int i = 0; i < dataPoint.ToolTipData.Count; i += 1)
            {
                // Names are measured at size 14 with the regular font family, and the sum is added
                // to the fixed width.
                preWidth += textSizeService.MeasureTextWidth(dataPoint.ToolTipData[i].DisplayName, 14, FontAttributes.None.GetFontFamily());
            }
            var focusPadding = 60;
            for (int i = 0; i < dataPoint.ToolTipData.Count; i += 1)
            {
                // The test gives the same result on every pass, so all columns take the same
                // branch. With a page width of 360 the limit is 300; an estimate of 320 gives each
                // of 3 columns (360 - 49 - 60) / 3 ≈ 83.7.
                if (preWidth > Application.Current.MainPage.Width - focusPadding)
                {
                    gridLayout.ColumnDefinitions.Add(new ColumnDefinition()
                    {
                        Width = (Application.Current.MainPage.Width - baseWidth - focusPadding) / dataPoint.ToolTipData.Count
                    });
                }
                else
                {
                    gridLayout.ColumnDefinitions.Add(new ColumnDefinition()
                    {
                        Width = GridLength.Auto
                    });
                }
                var curData = dataPoint.ToolTipData[i];
                var stackLayout = new StackLayout();
                gridLayout.Children.Add(stackLayout, i, 0);
                stackLayout.Orientation = StackOrientation.Horizontal;
                stackLayout.HorizontalOptions = LayoutOptions.Center;
                stackLayout.VerticalOptions = LayoutOptions.Center;

                var colorIndicator = new BoxView();
                colorIndicator.CornerRadius = 4;
                colorIndicator.WidthRequest = 8;
                colorIndicator.HeightRequest = 8;
                colorIndicator.Color = curData.Color;
                colorIndicator.VerticalOptions = LayoutOptions.Center;
                colorIndicator.HorizontalOptions = LayoutOptions.Center;
                stackLayout.Children.Add(colorIndicator);

                var nameLabel = new BDLabel();
                nameLabel.FontSize = ResourceUtil.GetPlatformAdjustedValue<double>("TooltipFont");
                nameLabel.Text = curData.DisplayName;
                // Tail truncation cuts names that do not fit a fixed-width column.
                nameLabel.LineBreakMode = LineBreakMode.TailTruncation;
                stackLayout.Children.Add(nameLabel);

                var valueLabel = new BDLabel();
                valueLabel.Style = (Style)Application.Current.Resources["Header4Style"];
                // The raw double is shown with default formatting and no rounding.
                valueLabel.Text = curData.Value.ToString();
                gridLayout.Children.Add(valueLabel, i, 1);
                valueLabel.HorizontalTextAlignment = TextAlignment.Center;

                var unitLabel = new BDLabel();
                unitLabel.FontSize = ResourceUtil.GetPlatformAdjustedValue<double>("TooltipFont");
                // Every column shows the same units text under its value.
                unitLabel.Text = AppResources.DataVisInsulinUnits;
                unitLabel.HorizontalTextAlignment = TextAlignment.Center;
                gridLayout.Children.Add(unitLabel, i, 2);
            }
        }
    }
}
