/*
 * Models one node of an injection site tree: a group owns its site wrappers, may nest sub-groups,
 * keeps one historical site and per-group last-injection time frames, and carries two selection
 * commands. Sites must be added through AddInjectionSite so each gets its ParentGroup link back to
 * this group; sub-groups get no such link. SiteGroupId lists the string ids for the four body
 * regions and their per-side sections.
 */
using System.Collections.Generic;

using static LANBEREX.Docstore.Models.InjectionSite;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

using GalaSoft.MvvmLight;

namespace LANBEREX.IDM.Mobile.Model.Logging
{

    public class InjectionSiteGroup : ObservableObject
    {
        /// <summary>
        /// Holds a single site; AddHistoricalInjectionSite overwrites it on each call, so only the
        /// latest one is kept.
        /// </summary>
        public InjectionSites HistoricalSite;
        public string Id;
        public List<InjectionSiteWrapper> InjectionSites = new List<InjectionSiteWrapper>();
        public List<InjectionSiteGroup> SubInjectionSiteGroups = new List<InjectionSiteGroup>();
        public List<LastInjectionTimeFrame> GroupInjectionTimes = new List<LastInjectionTimeFrame>();
        /// <summary>
        /// Starts at NotRecently until a caller assigns a more recent time frame.
        /// </summary>
        public LastInjectionTimeFrame LastInjection = LastInjectionTimeFrame.NotRecently;
        /// <summary>
        /// Both commands stay null until a caller assigns them; this class never creates or runs
        /// them.
        /// </summary>
        public ExclusiveRelayCommand<InjectionSiteGroup> SelectedCommand;
        public ExclusiveRelayCommand<InjectionSiteGroup> SubSelectedCommand;

        public InjectionSiteGroup (string id) {
            Id = id;
        }

        /// <summary>
        /// No duplicate check: adding the same group twice lists it twice.
        /// </summary>
        public void AddSubInjectionSiteGroup (InjectionSiteGroup group) {
            SubInjectionSiteGroups.Add(group);
        }

        /// <summary>
        /// Sets the back link before adding; a null wrapper throws on that assignment, so the list
        /// is left unchanged.
        /// </summary>
        public void AddInjectionSite (InjectionSiteWrapper wrapper) {
            wrapper.ParentGroup = this;
            InjectionSites.Add(wrapper);
        }

        public void AddHistoricalInjectionSite (InjectionSites wrapper) {
            HistoricalSite = wrapper;
        }
    }

    public class SiteGroupId {
        public static readonly string THIGH = "Thigh";
        public static readonly string STOMACH = "Stomach";
        public static readonly string BUTTOCK = "Buttock";
        public static readonly string ARM = "Arm";

        public static readonly string RIGHT_ARM_TOP = "RightArmTop";
        public static readonly string RIGHT_ARM_BOTTOM = "RightArmBottom";
        public static readonly string LEFT_ARM_TOP = "LeftArmTop";
        public static readonly string LEFT_ARM_BOTTOM = "LeftArmBottom";

        public static readonly string LEFT_BUTTOCK_INTERIOR = "LeftInteriorButtock";
        public static readonly string LEFT_BUTTOCK_OUTTER = "LeftOutterButtock";
        public static readonly string RIGHT_BUTTOCK_INTERIOR = "RightInteriorButtock";
        public static readonly string RIGHT_BUTTOCK_OUTTER = "RightOutterButtock";

        public static readonly string RIGHT_THIGH_TOP = "RightThighTop";
        public static readonly string RIGHT_THIGH_MIDDLE = "RightThighMiddle";
        public static readonly string RIGHT_THIGH_BOTTOM = "RightThighBottom";
        public static readonly string LEFT_THIGH_TOP = "LeftThighTop";
        public static readonly string LEFT_THIGH_MIDDLE = "LeftThighMiddle";
        public static readonly string LEFT_THIGH_BOTTOM = "LeftThighBottom";

        public static readonly string LEFT_STOMACH_TOP = "LeftStomachTop";
        public static readonly string LEFT_STOMACH_MIDDLE = "LeftStomachMiddle";
        public static readonly string LEFT_STOMACH_BOTTOM = "LeftStomachBottom";
        public static readonly string RIGHT_STOMACH_TOP = "RightStomachTop";
        public static readonly string RIGHT_STOMACH_MIDDLE = "RightStomachMiddle";
        public static readonly string RIGHT_STOMACH_BOTTOM = "RightStomachBottom";
        public static readonly string CENTER_STOMACH_TOP = "CenterStomachTop";
        public static readonly string CENTER_STOMACH_BOTTOM = "CenterStomachBottom";
    }
}
