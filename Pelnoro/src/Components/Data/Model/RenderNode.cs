using System.Collections.Generic;
using System.Windows.Input;

namespace Pelnoro.Components.Data.Model
{
    /// <summary>
    /// A node of the body the site rotation selector shows: a body, a group of sites or a site,
    /// with the command a tap on it runs and the nodes under it.
    /// </summary>
    public class RenderNode
    {
        public NodeData Data { get; set; }

        public ICommand Command { get; set; }

        public object CommandParameter { get; set; }

        public List<RenderNode> Children { get; } = new List<RenderNode>();
    }
}
