/*
 * Shows the Q&A list as a column of expandable rows built in code. The page listens to its view
 * model. A new QnAList triggers a one-time build of the rows, and a new SubTitleText is copied
 * into the page subtitle. Both reactions are posted to the main thread, so page and layout
 * properties are only changed there.
 */
using System.ComponentModel;
using System.Linq;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.ViewModel;
using Pelnoro.Components;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelnoro.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QnADiabetesListPage : BDContentPage<QnADiabetesListViewModel>
    {
        /// <summary>
        /// Set once the build has been posted and never cleared, so later QnAList changes do not
        /// add a second set of rows.
        /// </summary>
        private bool _qnaListQueued;

        public QnADiabetesListPage()
        {
            InitializeComponent();
            PageTitle = AppResources.RalrenorToolQnA;
            HasBackButton = true;
            DisplayFloatingButton();
            ShowBottomNav = true;
        }

        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged(sender, e);
            Device.BeginInvokeOnMainThread(() =>
            {
                if (e.PropertyName == nameof(ViewModel.QnAList))
                {
                    RenderQnAList();
                }
                else if (e.PropertyName == nameof(ViewModel.SubTitleText))
                {
                    PageSubtitle = ViewModel.SubTitleText;
                }
            });
        }

        private void RenderQnAList()
        {
            // Skips the build when one is already queued, when rows already exist or when there is
            // no list yet. A null list leaves the flag unset, so a later QnAList change can still
            // build.
            if (_qnaListQueued || MainContainer.Children.Count > 0 || ViewModel.QnAList == null)
            {
                return;
            }
            _qnaListQueued = true;
            Device.BeginInvokeOnMainThread(() =>
            {
                foreach (var data in ViewModel.QnAList)
                {
                    // Each entry becomes one expander. Its header is the first question text, or
                    // null when Questions is empty, and its body is the answer. MainScrollView is
                    // passed to each expander along with its data.
                    using (var expanderData = new ExpanderData
                    {
                        ExpanderText = data.Questions.FirstOrDefault(),
                        ExpandedText = data.Answer
                    })
                    {
                        var expander = new ExpanderLayout(expanderData, MainScrollView);
                        MainContainer.Children.Add(expander);
                    }
                }
            });
        }
    }
}
