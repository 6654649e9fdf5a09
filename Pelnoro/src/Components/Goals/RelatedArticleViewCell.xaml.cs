/*
 * A XAML-defined list cell that builds its layout on construction and exposes its icon image to
 * outside code.
 */
using Pelnoro.Components.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Components.Goals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RelatedArticleViewCell : ViewCell
    {
        /// <summary>
        /// Returns null if read before InitializeComponent has assigned the named XAML element.
        /// </summary>
        public BDImage Icon => this.iconImage;

        public RelatedArticleViewCell()
        {
            InitializeComponent();
        }

    }
}
