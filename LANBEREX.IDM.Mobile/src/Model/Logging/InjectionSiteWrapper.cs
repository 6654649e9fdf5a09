/*
 * Wraps a docstore injection-site enum value in an object the body map can bind to, and defines
 * the string ids for every selectable site. A wrapper carries the site, its display state and a
 * selection command typed on the wrapper itself. Its ParentGroup is not set here:
 * InjectionSiteGroup.AddInjectionSite fills it in when the wrapper joins a group. Site ids are
 * matched by plain string equality. Most of them are a SiteGroupId name with a suffix added, so
 * group and site ids stay in step only while both lists keep the same spellings.
 */
using static LANBEREX.Docstore.Models.InjectionSite;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.Model.Logging
{

    /// <summary>
    /// Pairs a docstore injection site with its display state, owning group and selection command.
    /// </summary>
    public class InjectionSiteWrapper
    {
        /// <summary>
        /// Id is computed from this value only once, in the constructor, so assigning a different
        /// Site afterwards does not update Id.
        /// </summary>
        public InjectionSites Site;
        /// <summary>
        /// The constructor leaves this null; it is set only when the wrapper is passed to
        /// InjectionSiteGroup.AddInjectionSite.
        /// </summary>
        public InjectionSiteGroup ParentGroup;
        /// <summary>
        /// Typed on InjectionSiteWrapper, while the group's commands are typed on
        /// InjectionSiteGroup, so the site and group selections go through separate commands.
        /// </summary>
        public ExclusiveRelayCommand<InjectionSiteWrapper> SelectedCommand;
        /// <summary>
        /// Comparisons with SiteId or SiteGroupId constants are ordinal string matches, so any
        /// change in letter case or spelling breaks them.
        /// </summary>
        public string Id;
        /// <summary>
        /// Stays at the enum default until set from outside the constructor.
        /// </summary>
        public LastInjectionTimeFrame NewInjection;
        /// <summary>
        /// Starts true for every wrapper, and nothing in this file sets it to false.
        /// </summary>
        public bool Enabled = true;
        /// <summary>
        /// The only constructor always overwrites this initializer with its lastInjection argument,
        /// while NewInjection keeps its default.
        /// </summary>
        public LastInjectionTimeFrame LastInjection = LastInjectionTimeFrame.NotRecently;

        /// <summary>
        /// The id comes from site.ToString(), so it only equals a SiteId constant when the enum
        /// name spells the same string.
        /// </summary>
        public InjectionSiteWrapper (InjectionSites site, ExclusiveRelayCommand<InjectionSiteWrapper> selected, LastInjectionTimeFrame lastInjection) {
            // Renaming an InjectionSites member changes this id as well.
            Id = site.ToString();
            Site = site;
            // Only LastInjection comes from the caller; NewInjection is left untouched here.
            LastInjection = lastInjection;
            SelectedCommand = selected;
        }
    }

    /// <summary>
    /// Site ids, one per selectable site or sub-area. Stomach regions split into four corners, for
    /// example "LeftStomachTop" plus "TopLeftCorner" gives "LeftStomachTopTopLeftCorner"; arm,
    /// thigh and buttock regions split into Upper and Lower.
    /// </summary>
    public class SiteId {
        /// <summary>
        /// Several values here equal SiteGroupId values, so a group id and a site id can be the
        /// same string.
        /// </summary>
        public static readonly string CENTER_STOMACH_BOTTOM = "CenterStomachBottom";
        /// <summary>
        /// Corner suffixes put the vertical part first and then the side, for example
        /// "TopRightCorner" and never "RightTopCorner".
        /// </summary>
        public static readonly string CENTER_STOMACH_BOTTOM_BOTTOM_LEFT_CORNER = "CenterStomachBottomBottomLeftCorner";
        public static readonly string CENTER_STOMACH_BOTTOM_BOTTOM_RIGHT_CORNER = "CenterStomachBottomBottomRightCorner";
        public static readonly string CENTER_STOMACH_BOTTOM_TOP_LEFT_CORNER = "CenterStomachBottomTopLeftCorner";
        public static readonly string CENTER_STOMACH_BOTTOM_TOP_RIGHT_CORNER = "CenterStomachBottomTopRightCorner";
        /// <summary>
        /// The center column has only Top and Bottom rows, giving 2 parent ids plus 8 corner ids,
        /// 10 in all.
        /// </summary>
        public static readonly string CENTER_STOMACH_TOP = "CenterStomachTop";
        public static readonly string CENTER_STOMACH_TOP_BOTTOM_LEFT_CORNER = "CenterStomachTopBottomLeftCorner";
        public static readonly string CENTER_STOMACH_TOP_BOTTOM_RIGHT_CORNER = "CenterStomachTopBottomRightCorner";
        public static readonly string CENTER_STOMACH_TOP_TOP_LEFT_CORNER = "CenterStomachTopTopLeftCorner";
        public static readonly string CENTER_STOMACH_TOP_TOP_RIGHT_CORNER = "CenterStomachTopTopRightCorner";
        /// <summary>
        /// The left column has Top, Middle and Bottom rows, each with four corners, giving 3 parent
        /// ids plus 12 corner ids, 15 in all.
        /// </summary>
        public static readonly string LEFT_STOMACH_BOTTOM = "LeftStomachBottom";
        public static readonly string LEFT_STOMACH_BOTTOM_BOTTOM_LEFT_CORNER = "LeftStomachBottomBottomLeftCorner";
        public static readonly string LEFT_STOMACH_BOTTOM_BOTTOM_RIGHT_CORNER = "LeftStomachBottomBottomRightCorner";
        public static readonly string LEFT_STOMACH_BOTTOM_TOP_LEFT_CORNER = "LeftStomachBottomTopLeftCorner";
        public static readonly string LEFT_STOMACH_BOTTOM_TOP_RIGHT_CORNER = "LeftStomachBottomTopRightCorner";
        public static readonly string LEFT_STOMACH_MIDDLE = "LeftStomachMiddle";
        public static readonly string LEFT_STOMACH_MIDDLE_BOTTOM_LEFT_CORNER = "LeftStomachMiddleBottomLeftCorner";
        public static readonly string LEFT_STOMACH_MIDDLE_BOTTOM_RIGHT_CORNER = "LeftStomachMiddleBottomRightCorner";
        public static readonly string LEFT_STOMACH_MIDDLE_TOP_LEFT_CORNER = "LeftStomachMiddleTopLeftCorner";
        public static readonly string LEFT_STOMACH_MIDDLE_TOP_RIGHT_CORNER = "LeftStomachMiddleTopRightCorner";
        public static readonly string LEFT_STOMACH_TOP = "LeftStomachTop";
        public static readonly string LEFT_STOMACH_TOP_BOTTOM_LEFT_CORNER = "LeftStomachTopBottomLeftCorner";
        public static readonly string LEFT_STOMACH_TOP_BOTTOM_RIGHT_CORNER = "LeftStomachTopBottomRightCorner";
        public static readonly string LEFT_STOMACH_TOP_TOP_LEFT_CORNER = "LeftStomachTopTopLeftCorner";
        public static readonly string LEFT_STOMACH_TOP_TOP_RIGHT_CORNER = "LeftStomachTopTopRightCorner";
        /// <summary>
        /// The right column mirrors the left column exactly: the same three rows and the same four
        /// corner suffixes.
        /// </summary>
        public static readonly string RIGHT_STOMACH_BOTTOM = "RightStomachBottom";
        public static readonly string RIGHT_STOMACH_BOTTOM_BOTTOM_LEFT_CORNER = "RightStomachBottomBottomLeftCorner";
        public static readonly string RIGHT_STOMACH_BOTTOM_BOTTOM_RIGHT_CORNER = "RightStomachBottomBottomRightCorner";
        public static readonly string RIGHT_STOMACH_BOTTOM_TOP_LEFT_CORNER = "RightStomachBottomTopLeftCorner";
        public static readonly string RIGHT_STOMACH_BOTTOM_TOP_RIGHT_CORNER = "RightStomachBottomTopRightCorner";
        public static readonly string RIGHT_STOMACH_MIDDLE = "RightStomachMiddle";
        public static readonly string RIGHT_STOMACH_MIDDLE_BOTTOM_LEFT_CORNER = "RightStomachMiddleBottomLeftCorner";
        public static readonly string RIGHT_STOMACH_MIDDLE_BOTTOM_RIGHT_CORNER = "RightStomachMiddleBottomRightCorner";
        public static readonly string RIGHT_STOMACH_MIDDLE_TOP_LEFT_CORNER = "RightStomachMiddleTopLeftCorner";
        public static readonly string RIGHT_STOMACH_MIDDLE_TOP_RIGHT_CORNER = "RightStomachMiddleTopRightCorner";
        public static readonly string RIGHT_STOMACH_TOP = "RightStomachTop";
        public static readonly string RIGHT_STOMACH_TOP_BOTTOM_LEFT_CORNER = "RightStomachTopBottomLeftCorner";
        public static readonly string RIGHT_STOMACH_TOP_BOTTOM_RIGHT_CORNER = "RightStomachTopBottomRightCorner";
        public static readonly string RIGHT_STOMACH_TOP_TOP_LEFT_CORNER = "RightStomachTopTopLeftCorner";
        public static readonly string RIGHT_STOMACH_TOP_TOP_RIGHT_CORNER = "RightStomachTopTopRightCorner";

        /// <summary>
        /// Here the side and region come first, as in "LeftInteriorButtock", not
        /// "LeftButtockInterior" as the constant name reads.
        /// </summary>
        public static readonly string LEFT_BUTTOCK_INTERIOR = "LeftInteriorButtock";
        /// <summary>
        /// The Upper and Lower suffixes follow the full region name, for example
        /// "LeftInteriorButtock" plus "Lower" gives "LeftInteriorButtockLower".
        /// </summary>
        public static readonly string LEFT_INTERIOR_BUTTOCK_LOWER = "LeftInteriorButtockLower";
        public static readonly string LEFT_INTERIOR_BUTTOCK_UPPER = "LeftInteriorButtockUpper";
        /// <summary>
        /// The spelling "Outter" is part of the value, so any string compared with it must use that
        /// same spelling.
        /// </summary>
        public static readonly string LEFT_BUTTOCK_OUTTER = "LeftOutterButtock";
        public static readonly string LEFT_OUTTER_BUTTOCK_LOWER = "LeftOutterButtockLower";
        public static readonly string LEFT_OUTTER_BUTTOCK_UPPER = "LeftOutterButtockUpper";
        /// <summary>
        /// The right buttock ids repeat the left pattern: an interior and an outer region, each
        /// split into Upper and Lower.
        /// </summary>
        public static readonly string RIGHT_BUTTOCK_INTERIOR = "RightInteriorButtock";
        public static readonly string RIGHT_INTERIOR_BUTTOCK_LOWER = "RightInteriorButtockLower";
        public static readonly string RIGHT_INTERIOR_BUTTOCK_UPPER = "RightInteriorButtockUpper";
        public static readonly string RIGHT_BUTTOCK_OUTTER = "RightOutterButtock";
        public static readonly string RIGHT_OUTTER_BUTTOCK_LOWER = "RightOutterButtockLower";
        public static readonly string RIGHT_OUTTER_BUTTOCK_UPPER = "RightOutterButtockUpper";

        /// <summary>
        /// "LeftArm" has no counterpart in SiteGroupId, which has only the side-less "Arm" and the
        /// per-side Top and Bottom groups.
        /// </summary>
        public static readonly string LEFT_ARM = "LeftArm";
        /// <summary>
        /// Each arm has Bottom and Top regions, and each region has Lower and Upper halves, for
        /// example "LeftArmBottom" plus "Lower" gives "LeftArmBottomLower".
        /// </summary>
        public static readonly string LEFT_ARM_BOTTOM = "LeftArmBottom";
        public static readonly string LEFT_ARM_BOTTOM_LOWER = "LeftArmBottomLower";
        public static readonly string LEFT_ARM_BOTTOM_UPPER = "LeftArmBottomUpper";
        public static readonly string LEFT_ARM_TOP = "LeftArmTop";
        public static readonly string LEFT_ARM_TOP_LOWER = "LeftArmTopLower";
        public static readonly string LEFT_ARM_TOP_UPPER = "LeftArmTopUpper";
        /// <summary>
        /// Same layout as the left arm, with a side-level "RightArm" id over the Top and Bottom
        /// regions.
        /// </summary>
        public static readonly string RIGHT_ARM = "RightArm";
        public static readonly string RIGHT_ARM_BOTTOM = "RightArmBottom";
        public static readonly string RIGHT_ARM_BOTTOM_LOWER = "RightArmBottomLower";
        public static readonly string RIGHT_ARM_BOTTOM_UPPER = "RightArmBottomUpper";
        public static readonly string RIGHT_ARM_TOP = "RightArmTop";
        public static readonly string RIGHT_ARM_TOP_LOWER = "RightArmTopLower";
        public static readonly string RIGHT_ARM_TOP_UPPER = "RightArmTopUpper";

        /// <summary>
        /// Each thigh has three regions, Bottom, Middle and Top, each split into Lower and Upper,
        /// giving 9 ids per side including the region ids.
        /// </summary>
        public static readonly string LEFT_THIGH_BOTTOM = "LeftThighBottom";
        public static readonly string LEFT_THIGH_BOTTOM_LOWER = "LeftThighBottomLower";
        public static readonly string LEFT_THIGH_BOTTOM_UPPER = "LeftThighBottomUpper";
        public static readonly string LEFT_THIGH_MIDDLE = "LeftThighMiddle";
        public static readonly string LEFT_THIGH_MIDDLE_LOWER = "LeftThighMiddleLower";
        public static readonly string LEFT_THIGH_MIDDLE_UPPER = "LeftThighMiddleUpper";
        public static readonly string LEFT_THIGH_TOP = "LeftThighTop";
        public static readonly string LEFT_THIGH_TOP_LOWER = "LeftThighTopLower";
        public static readonly string LEFT_THIGH_TOP_UPPER = "LeftThighTopUpper";
        /// <summary>
        /// The right thigh ids mirror the left thigh ids, with "Right" replacing "Left" at the
        /// start of each string.
        /// </summary>
        public static readonly string RIGHT_THIGH_BOTTOM = "RightThighBottom";
        public static readonly string RIGHT_THIGH_BOTTOM_LOWER = "RightThighBottomLower";
        public static readonly string RIGHT_THIGH_BOTTOM_UPPER = "RightThighBottomUpper";
        public static readonly string RIGHT_THIGH_MIDDLE = "RightThighMiddle";
        public static readonly string RIGHT_THIGH_MIDDLE_LOWER = "RightThighMiddleLower";
        public static readonly string RIGHT_THIGH_MIDDLE_UPPER = "RightThighMiddleUpper";
        public static readonly string RIGHT_THIGH_TOP = "RightThighTop";
        /// <summary>
        /// Here Upper is listed before Lower, the reverse of the other entries; the order does not
        /// matter because each constant is matched by its value.
        /// </summary>
        public static readonly string RIGHT_THIGH_TOP_UPPER = "RightThighTopUpper";
        public static readonly string RIGHT_THIGH_TOP_LOWER = "RightThighTopLower";
    }
}
