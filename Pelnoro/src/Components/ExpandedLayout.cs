/*
 * Builds a stack that holds one padded label showing the given text. The label takes no input and
 * is styled with a platform-adjusted font size and app color resources.
 */
using System;
using LANBEREX.Common.Mobile.Core;
using Pelnoro.Utils;
using Xamarin.Forms;

namespace Pelnoro.Components
{
    public class ExpandedLayout : StackLayout
    {
        public bool HasData { get; set; }

        public ExpandedLayout(string expandedText)
        {
            AddChildData(expandedText);
        }

        private bool AddChildData(string expandedText)
        {
            // Null or empty text adds no child and leaves HasData false. The constructor ignores
            // the return value, so callers read HasData to tell an empty layout apart.
            if (String.IsNullOrEmpty(expandedText))
                return false;

            BDLabel expandedLabel = new BDLabel()
            {
                Text = expandedText,
                Margin = new Thickness(20, 20, 20, 20),
                InputTransparent = true,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontSize = ResourceUtil.GetPlatformAdjustedValue<double>("StandardFont"),
                TextColor = (Color)Application.Current.Resources["Primary3Color"],
                AutomationId = "Answers"
            };
            Children.Add(expandedLabel);

            HasData = true;

            return true;
        }
    }
}
