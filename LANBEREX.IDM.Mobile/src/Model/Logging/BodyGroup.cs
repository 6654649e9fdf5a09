/*
 * Collects injection site groups under one body view id; BodyId supplies the front and back ids.
 */
using System.Collections.Generic;

using static LANBEREX.Docstore.Models.InjectionSite;

using GalaSoft.MvvmLight;

namespace LANBEREX.IDM.Mobile.Model.Logging
{
    public class BodyGroup : ObservableObject
    {
        public List<InjectionSiteGroup> Groups;
        public string Id;

        public BodyGroup (string id) {
            Groups = new List<InjectionSiteGroup>();
            Id = id;
        }

        /// <summary>
        /// Appends with no duplicate or null check and keeps insertion order.
        /// </summary>
        public void AddGroup (InjectionSiteGroup group) {
            Groups.Add(group);
        }
    }

    public class BodyId {
        public static string FRONT = "FrontBody";
        public static string BACK = "BackBody";
    }
}
