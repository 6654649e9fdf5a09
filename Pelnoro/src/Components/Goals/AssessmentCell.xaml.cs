/*
 * List cell that, each time it appears, sizes its assessment choice label to fit the parent view's
 * current width.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Pelnoro.Components.Goals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssessmentCell : ViewCell
    {
        public AssessmentCell()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Bounds start 20 in from the left; for example, a 400-wide parent gives the label a
            // width of 308 and a height of 1.
            AssessmentChoiceLabel.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rectangle(20, 0, (Parent as View).Width - 92, 1));
        }
    }
}
