using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace LANBEREX.Docstore.Models
{
	/// <summary>
	/// Serialized with camelCase member names, so Site is written as "site"; no enum converter is
	/// applied, so the value goes out as its integer.
	/// </summary>
	[JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
	public class InjectionSite
	{
        private InjectionSites _site;

		#region Public Constructors

		/// <summary>
		/// The site is required at construction; Unspecified (0) is the value to pass when none is
		/// known.
		/// </summary>
		public InjectionSite(InjectionSites site)
		{
			Site = site;
		}

		#endregion // Public Constructor

		#region Public Properties

		public InjectionSites Site
		{
			get { return _site; }
			set { _site = value; }
		}

		#endregion // Public Properties

        /// <summary>
        /// The integer values are what is stored, so existing members must keep their numbers and
        /// new ones must be appended after 134.
        /// </summary>
        public enum InjectionSites
        {
            // Placeholder value 0 to represent an unspecified site.
            Unspecified = 0,

            // =================================
            // BEGIN v1 InjectionSites.
            // Values 1 thru 22.
            // =================================
            
            // Right thigh top
            RightThighTop = 1,

            // Right thigh middle
            RightThighMiddle = 2,

            // Right thigh bottom
            RightThighBottom = 3,

            // Left thigh top
            LeftThighTop = 4,

            // Left thigh middle
            LeftThighMiddle = 5,

            // Left thigh bottom
            LeftThighBottom = 6,

            // Left stomach top
            LeftStomachTop = 7,

            // Left stomach middle
            LeftStomachMiddle = 8,

            // Left stomach bottom
            LeftStomachBottom = 9,

            // Right stomach top
            RightStomachTop = 10,

            // Right stomach middle
            RightStomachMiddle = 11,

            // Right stomach bottom
            RightStomachBottom = 12,

            // Center stomach top
            CenterStomachTop = 13,

            // Center stomach bottom
            CenterStomachBottom = 14,

            // Right interior buttock
            RightInteriorButtock = 15,

            // Right outter buttock
            RightOutterButtock = 16,

            // Left interior buttock
            LeftInteriorButtock = 17,

            // Left outter buttock
            LeftOutterButtock = 18,

            // Right arm top
            RightArmTop = 19,

            // Right arm bottom
            RightArmBottom = 20,

            // Left arm top
            LeftArmTop = 21,

            // Left arm bottom
            LeftArmBottom = 22,

            // =================================
            // END v1 InjectionSite
            // =================================

            // =================================
            // BEGIN v2 InjectionSites.
            // Values 23 thru 82.
            // =================================

            // Right thigh top upper
            RightThighTopUpper = 23,

            // Right thigh top lower
            RightThighTopLower = 24,

            // Right thigh middle upper
            RightThighMiddleUpper = 25,

            // Right thigh middle lower
            RightThighMiddleLower = 26,

            // Right thigh bottom upper
            RightThighBottomUpper = 27,

            // Right thigh bottom lower
            RightThighBottomLower = 28,

            // Left thigh top upper
            LeftThighTopUpper = 29,

            // Left thigh top lower
            LeftThighTopLower = 30,

            // Left thigh middle upper
            LeftThighMiddleUpper = 31,

            // Left thigh middle lower
            LeftThighMiddleLower = 32,

            // Left thigh bottom upper
            LeftThighBottomUpper = 33,

            // Left thigh bottom lower
            LeftThighBottomLower = 34,

            // Left stomach top top right corner
            LeftStomachTopTopRightCorner = 35,

            // Left stomach top bottom right corner
            LeftStomachTopBottomRightCorner = 36,

            // Left stomach top top left corner
            LeftStomachTopTopLeftCorner = 37,

            // Left stomach top bottom left corner
            LeftStomachTopBottomLeftCorner = 38,

            // Left stomach middle top right corner
            LeftStomachMiddleTopRightCorner = 39,

            // Left stomach middle bottom right corner
            LeftStomachMiddleBottomRightCorner = 40,

            // Left stomach middle top left corner
            LeftStomachMiddleTopLeftCorner = 41,

            // Left stomach middle bottom left corner
            LeftStomachMiddleBottomLeftCorner = 42,

            // Left stomach bottom top right corner
            LeftStomachBottomTopRightCorner = 43,

            // Left stomach bottom bottom right corner
            LeftStomachBottomBottomRightCorner = 44,

            // Left stomach bottom top left corner
            LeftStomachBottomTopLeftCorner = 45,

            // Left stomach bottom bottom left corner
            LeftStomachBottomBottomLeftCorner = 46,

            // Right stomach top top right corner
            RightStomachTopTopRightCorner = 47,

            // Right stomach top bottom right corner
            RightStomachTopBottomRightCorner = 48,

            // Right stomach top top left corner
            RightStomachTopTopLeftCorner = 49,

            // Right stomach top bottom left corner
            RightStomachTopBottomLeftCorner = 50,

            // Right stomach middle top right corner
            RightStomachMiddleTopRightCorner = 51,

            // Right stomach middle bottom right corner
            RightStomachMiddleBottomRightCorner = 52,

            // Right stomach middle top left corner
            RightStomachMiddleTopLeftCorner = 53,

            // Right stomach middle bottom left corner
            RightStomachMiddleBottomLeftCorner = 54,

            // Right stomach bottom top right corner
            RightStomachBottomTopRightCorner = 55,

            // Right stomach bottom bottom right corner
            RightStomachBottomBottomRightCorner = 56,

            // Right stomach bottom top left corner
            RightStomachBottomTopLeftCorner = 57,

            // Right stomach bottom bottom left corner
            RightStomachBottomBottomLeftCorner = 58,

            // Center stomach top top right corner
            CenterStomachTopTopRightCorner = 59,

            // Center stomach top bottom right corner
            CenterStomachTopBottomRightCorner = 60,

            // Center stomach top top left corner
            CenterStomachTopTopLeftCorner = 61,

            // Center stomach top bottom left corner
            CenterStomachTopBottomLeftCorner = 62,

            // Center stomach bottom top right corner
            CenterStomachBottomTopRightCorner = 63,

            // Center stomach bottom bottom right corner
            CenterStomachBottomBottomRightCorner = 64,

            // Center stomach bottom top left corner
            CenterStomachBottomTopLeftCorner = 65,

            // Center stomach bottom bottom left corner
            CenterStomachBottomBottomLeftCorner = 66,

            // Right interior buttock upper
            RightInteriorButtockUpper = 67,

            // Right interior buttock lower
            RightInteriorButtockLower = 68,

            // Right outter buttock upper
            RightOutterButtockUpper = 69,

            // Right outter buttock lower
            RightOutterButtockLower = 70,

            // Left interior buttock upper
            LeftInteriorButtockUpper = 71,

            // Left interior buttock lower
            LeftInteriorButtockLower = 72,

            // Left outter buttock upper
            LeftOutterButtockUpper = 73,

            // Left outter buttock lower
            LeftOutterButtockLower = 74,

            // Right arm top upper
            RightArmTopUpper = 75,

            // Right arm top lower
            RightArmTopLower = 76,

            // Right arm bottom upper
            RightArmBottomUpper = 77,

            // Right arm bottom lower
            RightArmBottomLower = 78,

            // Left arm top upper
            LeftArmTopUpper = 79,

            // Left arm top lower
            LeftArmTopLower = 80,

            // Left arm bottom upper
            LeftArmBottomUpper = 81,

            // Left arm bottom lower
            LeftArmBottomLower = 82,

            // =================================
            // END v2 InjectionSite
            // =================================

            // =================================
            // BEGIN v3 InjectionSites: thigh and arm regions split into inner and outer, stomach
            // regions into inner, outer, upper and lower sides.
            // Values 83 thru 134.
            // =================================

            // Right thigh top inner
            RightThighTopInner = 83,

            // Right thigh top outer
            RightThighTopOuter = 84,

            // Right thigh middle inner
            RightThighMiddleInner = 85,

            // Right thigh middle outer
            RightThighMiddleOuter = 86,

            // Right thigh bottom inner
            RightThighBottomInner = 87,

            // Right thigh bottom outer
            RightThighBottomOuter = 88,

            // Left thigh top inner
            LeftThighTopInner = 89,

            // Left thigh top outer
            LeftThighTopOuter = 90,

            // Left thigh middle inner
            LeftThighMiddleInner = 91,

            // Left thigh middle outer
            LeftThighMiddleOuter = 92,

            // Left thigh bottom inner
            LeftThighBottomInner = 93,

            // Left thigh bottom outer
            LeftThighBottomOuter = 94,

            // Left stomach top inner
            LeftStomachTopInner = 95,

            // Left stomach top outer
            LeftStomachTopOuter = 96,

            // Left stomach top upper
            LeftStomachTopUpper = 97,

            // Left stomach top lower
            LeftStomachTopLower = 98,

            // Left stomach middle inner
            LeftStomachMiddleInner = 99,

            // Left stomach middle outer
            LeftStomachMiddleOuter = 100,

            // Left stomach middle upper
            LeftStomachMiddleUpper = 101,

            // Left stomach middle lower
            LeftStomachMiddleLower = 102,

            // Left stomach bottom inner
            LeftStomachBottomInner = 103,

            // Left stomach bottom outer
            LeftStomachBottomOuter = 104,

            // Left stomach bottom upper
            LeftStomachBottomUpper = 105,

            // Left stomach bottom lower
            LeftStomachBottomLower = 106,

            // Right stomach top inner
            RightStomachTopInner = 107,

            // Right stomach top outer
            RightStomachTopOuter = 108,

            // Right stomach top upper
            RightStomachTopUpper = 109,

            // Right stomach top lower
            RightStomachTopLower = 110,

            // Right stomach middle inner
            RightStomachMiddleInner = 111,

            // Right stomach middle outer
            RightStomachMiddleOuter = 112,

            // Right stomach middle upper
            RightStomachMiddleUpper = 113,

            // Right stomach middle lower
            RightStomachMiddleLower = 114,

            // Right stomach bottom inner
            RightStomachBottomInner = 115,

            // Right stomach bottom outer
            RightStomachBottomOuter = 116,

            // Right stomach bottom upper
            RightStomachBottomUpper = 117,

            // Right stomach bottom lower
            RightStomachBottomLower = 118,

            // Center stomach top inner
            StomachCenterTopInner = 119,

            // Center stomach top outer
            StomachCenterTopOuter = 120,

            // Center stomach top upper
            StomachCenterTopUpper = 121,

            // Center stomach top lower
            StomachCenterTopLower = 122,

            // Center stomach bottom inner
            StomachCenterBottomInner = 123,

            // Center stomach bottom outer
            StomachCenterBottomOuter = 124,

            // Center stomach bottom upper
            StomachCenterBottomUpper = 125,

            // Center stomach bottom lower
            StomachCenterBottomLower = 126,

            // Right arm top inner
            RightArmTopInner = 127,

            // Right arm top outer
            RightArmTopOuter = 128,

            // Right arm bottom inner
            RightArmBottomInner = 129,

            // Right arm bottom outer
            RightArmBottomOuter = 130,

            // Left arm top inner
            LeftArmTopInner = 131,

            // Left arm top outer
            LeftArmTopOuter = 132,

            // Left arm bottom inner
            LeftArmBottomInner = 133,

            // Left arm bottom outer
            LeftArmBottomOuter = 134,

            // =================================
            // END v3 InjectionSite
            // =================================
        }
	}
}
