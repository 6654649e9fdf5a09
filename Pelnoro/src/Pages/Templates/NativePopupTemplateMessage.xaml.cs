/*
 * Defines a Xamarin.Forms data template whose content is declared in the paired XAML file.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FFImageLoading.Svg.Forms;
using CommonServiceLocator;

using Rg.Plugins.Popup.Services;
using FFImageLoading.Forms;

using GalaSoft.MvvmLight.Messaging;




namespace Pelnoro.Pages.Templates
{
	public partial class NativePopupTemplateMessage : DataTemplate
	{
		public NativePopupTemplateMessage()
		{
			// Loads the XAML markup; without this call the declared template content is never
			// applied.
			InitializeComponent();
		}
	}
}
