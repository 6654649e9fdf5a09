using LANBEREX.IDM.Mobile.Model.Logging;

namespace Pelnoro.Components.Data.Model
{
    /// <summary>
    /// What the site rotation selector knows of one of its nodes, a group of sites or a site:
    /// its id, when it was last injected and whether it can be picked.
    /// </summary>
    public class NodeData
    {
        public string Id { get; set; }

        public LastInjectionTimeFrame LastInjection { get; set; }

        public bool Enabled { get; set; }
    }
}
