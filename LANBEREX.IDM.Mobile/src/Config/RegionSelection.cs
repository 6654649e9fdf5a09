/*
 * Holds one selectable region: country, label, image path, a selection flag, a fast flag and a
 * Xamarin.Forms background colour that starts transparent.
 */
using Xamarin.Forms;

namespace LANBEREX.IDM.Mobile.Config
{
    public class RegionSelection
    {
        public string DisplayName { get; set; }
        public string Country { get; set; }
        public string ImageSource { get; set; }
        public bool IsSelected { get; set; }
        /// <summary>
        /// Unlike the other members, this is a field and not a property.
        /// </summary>
        public bool IsFastCI = false;
        public Color BackgroundColor { get; set; } = Color.Transparent;

        public RegionSelection() { }

        public RegionSelection(string country, string displayName, string imagesource = "")
        {
            Country = country;
            DisplayName = displayName;
            ImageSource = imagesource;
        }


        /// <summary>
        /// Shows the label in lists; after the parameterless constructor it is null until set.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }
    }
}
