/*
 * Builds a 44-unit-high touchable row that binds to a log property and shows its display name
 * centered across the row.
 */
#region Using
using LANBEREX.IDM.Mobile.ViewModel;
using Pelnoro.Components;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
#endregion
namespace Pelnoro.Pages
{
	public class ItemToLogView : TouchableView
	{
		public ItemToLogView(DataLogProperties logProp)
		{

            BindingContext = logProp;
            AbsoluteLayout mainLayout = new AbsoluteLayout() { HeightRequest = 44, HorizontalOptions = LayoutOptions.FillAndExpand };
            // The same layout serves as both the touch target and the visible content.
            TouchableLayout = mainLayout;
            Content = mainLayout;

            //Inner Label
            BDLabel label = new BDLabel() { Text = logProp.DisplayName, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            mainLayout.Children.Add(label);
            AbsoluteLayout.SetLayoutBounds(label, new Rectangle(0, 0.5, 1, 44));
            // Only X and width are proportional, so the label spans the full row width; Y 0.5 and
            // height 44 stay absolute units, matching the row height.
            AbsoluteLayout.SetLayoutFlags(label, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional);
        }
	}
	
}
