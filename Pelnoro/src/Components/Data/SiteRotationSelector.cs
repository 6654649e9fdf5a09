/*
 * Shows one level of a tree of injection sites as a vertical list of tappable labels inside a
 * scroll view. Each Render rebuilds the whole tree from the view model (root, bodies, groups, sub
 * groups, sites) and then picks the level to list. It takes the zoomed group first, else the view
 * model's sub selected group, else its selected group, else the top groups of every body.
 * Selection and loading changes on the view model trigger a render on the main thread. GetNodeData
 * searches the tree from the last render.
 */
using System.ComponentModel;
using System.Linq;
using LANBEREX.IDM.Mobile.Model.Logging;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.ViewModel.Data;
using Pelnoro.Components.Data.Model;
using Xamarin.Forms;

namespace Pelnoro.Components.Data
{
    /// <summary>
    /// The injection sites of the registered view model's body, one level at a time: the groups
    /// (thigh, stomach, ...), then the parts of the selected group, then their sites. A tap runs
    /// the node's command on the view model (group, sub group or site selected), which moves the
    /// selector to the next level.
    /// </summary>
    public class SiteRotationSelector : ContentView
    {
        readonly StackLayout _nodes;
        SiteRotationViewModel _viewModel;
        /// <summary>
        /// Rebuilt by every Render; it is null while there is no view model or it has no groups,
        /// and GetNodeData then returns null.
        /// </summary>
        RenderNode _scene;
        InjectionSiteGroup _zoomedGroup;

        public SiteRotationSelector()
        {
            _nodes = new StackLayout { Spacing = 0 };
            Content = new ScrollView { Content = _nodes };
        }

        /// <summary>
        /// Follows the view model's body and selection; null lets it go.
        /// </summary>
        public void RegisterViewModel(SiteRotationViewModel viewModel)
        {
            // Unhooking the old view model first keeps a replaced model from triggering renders;
            // the zoom is dropped as well, since its group came from the old model.
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }
            _viewModel = viewModel;
            _zoomedGroup = null;
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            }
            Render();
        }

        public NodeData GetNodeData(string nodeId)
        {
            return Find(_scene, nodeId)?.Data;
        }

        public void ZoomIn(InjectionSiteGroup group)
        {
            _zoomedGroup = group;
            Render();
        }

        public void ZoomOut()
        {
            _zoomedGroup = null;
            Render();
        }

        void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SiteRotationViewModel.SelectedGroup)
                || e.PropertyName == nameof(SiteRotationViewModel.SubSelectedGroup)
                || e.PropertyName == nameof(SiteRotationViewModel.SelectedSite)
                || e.PropertyName == nameof(SiteRotationViewModel.IsLoading))
            {
                // The rebuild touches views, so it is posted to the main thread whatever thread
                // raised the change.
                Device.BeginInvokeOnMainThread(Render);
            }
        }

        void Render()
        {
            // Clearing before building means that no view model, or no groups, leaves an empty
            // list.
            _nodes.Children.Clear();
            _scene = BuildScene();
            if (_scene == null)
            {
                return;
            }

            // While a group is zoomed, selection changes still show that group until ZoomOut.
            var shownGroup = _zoomedGroup ?? _viewModel.SubSelectedGroup ?? _viewModel.SelectedGroup;
            // A group whose id is not in the tree lists nothing, rather than falling back to the
            // top level.
            var shown = shownGroup == null
                ? _scene.Children.SelectMany(body => body.Children)
                : Find(_scene, shownGroup.Id)?.Children ?? Enumerable.Empty<RenderNode>();
            foreach (var node in shown)
            {
                // The text is looked up under "SiteRotation" plus the node id, and that same id is
                // the AutomationId. A disabled node is dimmed to 0.4 but still gets its command.
                var label = new BDLabel
                {
                    Text = BundleResourceManager.Translate("SiteRotation" + node.Data.Id),
                    Padding = new Thickness(0, 12),
                    Opacity = node.Data.Enabled ? 1 : 0.4,
                    AutomationId = node.Data.Id
                };
                label.GestureRecognizers.Add(new TapGestureRecognizer { Command = node.Command, CommandParameter = node.CommandParameter });
                _nodes.Children.Add(label);
            }
        }

        RenderNode BuildScene()
        {
            if (_viewModel?.Groups == null)
            {
                return null;
            }

            var scene = new RenderNode { Data = new NodeData { Id = string.Empty, Enabled = true } };
            // A body listed more than once is shown once, as its latest entry.
            foreach (var body in _viewModel.Groups.ToList().GroupBy(b => b.Id).Select(g => g.Last()))
            {
                var bodyNode = new RenderNode { Data = new NodeData { Id = body.Id, Enabled = true } };
                foreach (var group in body.Groups)
                {
                    // Top groups run SelectedCommand, while sub groups below use
                    // SubSelectedCommand, so the view model can tell which level was tapped.
                    bodyNode.Children.Add(GroupNode(group, group.SelectedCommand));
                }
                scene.Children.Add(bodyNode);
            }
            return scene;
        }

        static RenderNode GroupNode(InjectionSiteGroup group, System.Windows.Input.ICommand command)
        {
            var node = new RenderNode
            {
                Data = new NodeData { Id = group.Id, LastInjection = group.LastInjection, Enabled = true },
                Command = command,
                CommandParameter = group
            };
            foreach (var subGroup in group.SubInjectionSiteGroups)
            {
                node.Children.Add(GroupNode(subGroup, subGroup.SubSelectedCommand));
            }
            foreach (var site in group.InjectionSites)
            {
                // A site's id is its Site value as text, which is also the key suffix used for its
                // label.
                node.Children.Add(new RenderNode
                {
                    Data = new NodeData { Id = site.Site.ToString(), LastInjection = site.LastInjection, Enabled = site.Enabled },
                    Command = site.SelectedCommand,
                    CommandParameter = site
                });
            }
            return node;
        }

        /// <summary>
        /// Depth-first search in pre-order, so an id that appears twice resolves to the first node
        /// reached; a null start gives null.
        /// </summary>
        static RenderNode Find(RenderNode node, string id)
        {
            if (node == null)
            {
                return null;
            }
            if (node.Data.Id == id)
            {
                return node;
            }
            foreach (var child in node.Children)
            {
                var found = Find(child, id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
