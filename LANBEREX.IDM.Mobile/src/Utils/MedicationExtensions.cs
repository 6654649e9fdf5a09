using System.Globalization;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Resources.Bundles;

namespace LANBEREX.IDM.Mobile.Utils
{
    /// <summary>
    /// Display helpers for medication documents.
    /// </summary>
    public static class MedicationExtensions
    {
        /// <summary>
        /// The medication's name in the app's current language, or its own name when it has no
        /// translation for that language.
        /// </summary>
        public static string TranslateName(this IdmMedication medication)
        {
            var culture = AppResources.Culture ?? CultureInfo.CurrentUICulture;
            return medication.GetDisplayName(culture.Name) ?? medication.Name;
        }
    }
}
