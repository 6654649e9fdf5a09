/*
 * Builds a tappable row for one subcategory choice: a full-width text label, an optional thin
 * separator along the bottom, and a touch effect on the whole layout. Pressing dims the row to
 * half opacity. Releasing restores full opacity and runs the supplied command with the subcategory
 * as its parameter. A null subcategory yields an empty row with no touch handling.
 */
using LANBEREX.Common.Mobile.Effects.Touch;
using LANBEREX.Docstore.Content;
using Pelnoro.Components;
using Pelnoro.Utils;
using System.Windows.Input;
using Xamarin.Forms;

namespace Pelnoro.Pages
{
    public class FoodSubCategoryLayout : AbsoluteLayout
    {
        DynamicChoice SubCategory;

        public ICommand ClickedCommand { get; set; }

        public FoodSubCategoryLayout(DynamicChoice subCategory, ICommand clickedCommand, bool showSeparator = true)
        {
            SubCategory = subCategory;
            ClickedCommand = clickedCommand;

            // With a null choice the constructor stops here, so no children or touch effect are
            // added and the command can never run.
            if (SubCategory == null)
            {
                return;
            }

            BDLabel label = new BDLabel()
            {
                Text = subCategory.PlainText,
                Margin = new Thickness(20),
                InputTransparent = true,
                AutomationId = "FoodSubCategoryLabel",
                FontSize = ResourceUtil.GetPlatformAdjustedValue<double>("StandardFont")
            };

            Children.Add(label);
            AbsoluteLayout.SetLayoutFlags(label, AbsoluteLayoutFlags.WidthProportional);
            // Width 1 is proportional, so the label spans the full row; its height follows the
            // text.
            AbsoluteLayout.SetLayoutBounds(label, new Rectangle(0, 0, 1, AbsoluteLayout.AutoSize));

            if (showSeparator)
            {
                BoxView separator = new BoxView()
                {
                    BackgroundColor = (Color)Application.Current.Resources["Gray2Color"],
                    Margin = new Thickness(20, 0, 0, 0),
                    HeightRequest = 1
                };

                Children.Add(separator);
                AbsoluteLayout.SetLayoutFlags(separator, AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.YProportional);
                // With Y proportional, y = 1 pins the separator to the bottom edge, while the
                // final 1 is an absolute one-unit height.
                AbsoluteLayout.SetLayoutBounds(separator, new Rectangle(0, 1, 1, 1));
            }

            TouchEffect touchEffect = new TouchEffect
            {
                Capture = true
            };
            touchEffect.TouchAction += TouchActionHandler;
            Effects.Add(touchEffect);
        }

        void TouchActionHandler(object sender, TouchActionEventArgs args)
        {
            switch (args.Type)
            {
                case TouchActionType.Pressed:
                    Opacity = 0.5;
                    break;
                case TouchActionType.Released:
                    Opacity = 1;

                    if (ClickedCommand != null)
                    {
                        ClickedCommand.Execute(SubCategory);
                    }
                    break;
                // Other touch types restore opacity without running the command, so only a release
                // runs it.
                default:
                    Opacity = 1;
                    break;
            }
        }
    }
}
