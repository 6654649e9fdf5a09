/*
 * Shows a message in a label inside a frame. Setting Message copies the text into the label, and
 * once the label has text, each layout measure gives the frame a gray shadow.
 */
using LANBEREX.Common.Mobile.Effects.Shadow;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components.PageControls {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ToastView : ContentView {

		public ToastView() {
			InitializeComponent();
			// The shadow starts in the default color until a message is set.
			toastFrame.ShadowEffectForFrame(Color.Default);
		}

		public string Message {
			get => (string)GetValue(MessageProperty);
			set => SetValue(MessageProperty, value);
		}

		/// <summary>
		/// Every change of the value is routed to UpdateMessage on the owning view.
		/// </summary>
		public static BindableProperty MessageProperty = BindableProperty.Create("Message", typeof(string), typeof(ToastView), null, BindingMode.OneWay, null, (bindable, oldV, newV) => ((ToastView)bindable).UpdateMessage((string)oldV, (string)newV));

		void UpdateMessage(string oldMsg, string newMsg) {
			if (oldMsg != newMsg) {
				toastLabel.Text = newMsg;
			}
		}

		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint) {
			var size = base.OnMeasure(widthConstraint, heightConstraint);
			// The gray shadow is applied again on every measure while text is present.
			if(toastLabel.Text != null)
				toastFrame.ShadowEffectForFrame(Color.Gray);
			return size;
		}
	}
}
