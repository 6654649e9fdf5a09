using System;
using System.Collections.Generic;
using System.Globalization;

namespace LANBEREX.Common.Mobile.Core
{
    /*
     * from ILocalize includes just public methods
     * these call the appropriate method on _localizeService 
     * and inside of that, it calls the appropropriate method on each implementation (iOS, Android, UWP)
     */
    public interface ILocalize
    {
        // Accessors
        /// <summary>
        /// Gets the CultureInfo that is the app's current culture.
        /// </summary>
        /// <returns>The current culture info for the system.</returns>
        /// <remarks>The CultureInfo DateTime formats are not updated when Locale changes. To update DateTime formats to the current language you need to call UpdateCurrentCultureDateTimeFormat.</remarks>
        CultureInfo GetCurrentCultureInfo();

        /// <summary>
        /// Gets a CultureInfo based on a two digit ISO Language Code.
        /// </summary>
        /// <returns><c>The CultureInfo</c>.</returns>
        /// <param name="localeCode">One of the two digit ISO Language codes.</param>
        CultureInfo GetCultureInfo(string localeCode);

        /// <summary>
        /// Gets the active keyboard language.
        /// </summary>
        /// <returns>The keyboard language.</returns>
        /// <remarks>Returns the OS Language in iOS. Returns the Current Keyboard in Android.</remarks>
        string GetKeyboardLanguage();
        
        /// <summary>
        /// Gets the list of valid numeric characters for the active keyboard on the device.
        /// </summary>
        /// <returns><c>The valid numeric charachters</c>.</returns>
        /// <param name="culture">Culture.</param>
        /// <remarks>Asking for a list of valid numeric characters for an active culture that was set either interally or automatically, 
        /// but not set to be the default language from an active keyboard, will generate undesired results where the list may contain the 
        /// valid symbols that the user from that culture/country would expect to see.  I.e. UserSelectedLanguage is Arebic and the UserSelectedCuture is the US, there 
        /// could be Arabic characters in the valid list of symbols instead of the US numerics. <seealso cref="UsesKanjiCharachters"/></remarks>
        List<string> GetValidNumericChars(CultureInfo culture);

        /// <summary>
        /// Manually set the culture, during the next launch of the app, or switch activity event.
        /// </summary>
        /// <param name="ci">The CultureInfo to set.</param>
        /// <remarks>Does not update the culture info of the current executing application</remarks>
        void SetLocale(CultureInfo ci);

        /// <summary>
		/// Gets a list of the user's supported languages from the device.
		/// </summary>
		/// <returns>Returns a List of two-letter country codes.</returns>
	    List<string> GetUserSupportedLanguages();

		/// <summary>
		/// Sets a list of the user's supported languages from the device.
		/// </summary>
		/// <param name="supportedLanguages">List of two-letter country codes.</param>
	    void SetUserSupportedLanguages(List<string> supportedLanguages);

		/// <summary>
		/// Gets ISO Region Information of the last launch of the app after the user manually set the locale.
		/// </summary>
		/// <returns>The iso country.</returns>
		string GetCountry();

		/// <summary>
		/// Gets ISO Region Information of the default keyboard language.
		/// </summary>
		/// <returns>The os iso country.</returns>
		string GetOsCountry();

		/// <summary>
		/// Gets the ISO language code of the last launch of the app after the user manually set the locale.
		/// </summary>
		/// <returns>The iso language.</returns>
		string GetLanguage();

        /// <summary>
        /// Initialize and load the configuration in case we want to check it before locale has been set in the app constructor
        /// </summary>
        /// <param name="storage">Storage.</param>
        void InitAndLoadConfiguration(ILocalizeConfigStore storage);

        /// <summary>
        /// Persists the config.
        /// </summary>
        void PersistConfiguration();
                                               
        /// <summary>
        /// Checks to see if the app has Previous Locale Configuration data.
        /// </summary>
        /// <returns><c>true</c>, if localize configuration has been set previously, <c>false</c> otherwise.</returns>
        bool HasConfiguration();

        /// <summary>
        /// Gets the languages that were stored in the config file.
        /// </summary>
        /// <returns>The user languages from configuration.</returns>
        List<string> GetUserLanguagesFromConfiguration();

        /// <summary>
        /// Sets the active culture info so that it's using the culture info of a known supported culture code from the list.
        /// </summary>
        /// <returns>The CultureInfo that was set to be the user's active culture.</returns>
        /// <param name="userSupportedLocales">User supported locales.</param>
        CultureInfo SetUserSupportedLocales(List<string> userSupportedLocales);

        /// <summary>
        /// Gets the supported locales.
        /// </summary>
        /// <returns>The supported locales.</returns>
        /// <param name="appSupportedLocales">App supported locales.</param>
        List<string> GetSupportedLocales(List<string> appSupportedLocales);

        /// <summary>
        /// Returns the culture code if the culture was found in the list, otherwise returns the parent of the culture if it is found in the list, 
        /// and failing that and empty list
        /// </summary>
        /// <returns>The locale code with or without wildcard.</returns>
        /// <param name="codes">List of of the two digit or four digit culture codes</param>
        /// <param name="culture">CultureInfo to match, either a unsupported or supported culture.</param> ///
        List<string> CultureOrParentContainedInList(List<string> codes, CultureInfo culture);

        /// <summary>
        /// Gets whether the device uses Kanji charachters.
        /// </summary>
        /// <returns><c>true</c>, if device uses kanji charachter's, <c>false</c> otherwise.</returns>
        /// <remarks>According the apple this is a straightforward hack, will need to revisit if that changes.  This should work for Android
        /// too.</remarks>
        bool UsesKanjiCharachters();
        
        /// <summary>
        /// Checks to see if the current culture DateTimeFormat needs to be updated
        /// </summary>
        void UpdateCurrentCultureDateTimeFormat();
    }
}
