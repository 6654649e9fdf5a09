/*
 * Base for landing screens that works out which UI languages the user gets.
 * GetSupportedLocalesAsync either takes the languages from existing configuration, or reads the
 * supported languages of a chosen region. When no primary locale can be derived, it asks the user
 * to confirm or pick one, then stores the primary locale and applies the culture. Subclasses learn
 * the outcome through the LocaleSelected hook. GetContentFulArticle builds the locale fallback
 * list used to fetch an article.
 */
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.Common.Mobile.Core.Services.Analytics;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Docstore.Mobile;
using LANBEREX.IDM.Mobile.Config;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Model.Landing;
using LANBEREX.IDM.Mobile.Resources;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.ViewModel.Popup;
using IdentityModel.Client;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LANBEREX.IDM.Mobile.ViewModel.Landing
{
    public class LandingViewModelBase : BaseBottomlessViewModel
    {
        /// <summary>
        /// Preference key written as false whenever the user backs out of language selection.
        /// </summary>
        public const string IsLocaleSelectedKey = "IsLocaleSelectedKey";

        protected List<string> SupportedLocales { get; set; }

        protected LandingViewModelBase()
        {
        }

        /// <summary>
        /// Hook for subclasses, called with false when the user backs out of a language prompt and
        /// with true once a primary locale is applied; the base does nothing.
        /// </summary>
        protected virtual void LocaleSelected(bool value)
        {

        }

        protected async Task GetSupportedLocalesAsync(bool isNewUser, RegionSelection SelectedRegion)
        {
            // With existing configuration nothing else runs: no region is set, no prompt is shown
            // and LocaleSelected is not called.
            if (Localize.HasConfiguration())
            {
                //Set supportedLocales to configured version
                SupportedLocales = Localize.GetUserLanguagesFromConfiguration();
            }
            else
            {
                //Set supportedLocales to default version
                SupportedLocales = Localize.GetUserSupportedLanguages();

                await ConfigBuilder.SetRegion(SelectedRegion);
                var onDemandSupported = ConfigBuilder.GetAppConfiguration().GetJson("supported-languages", (List<string>)null);

                // Null (the default passed above) and an empty list both end the method after an
                // alert, leaving SupportedLocales at the device-supported default.
                if (onDemandSupported == null || !onDemandSupported.Any())
                {
                    LogError("No Languages Available In Country: " + SelectedRegion?.Country);
                    await notificationService.AlertAsync(AppResources.RegionSelectorErrorTitle, AppResources.RegionSelectorUnableToSet, AppResources.Ok);
                    return;
                }
                // The first locale that Localize maps from the region's list becomes the primary;
                // an empty mapping leaves it null and leads to the prompts below.
                SupportedLocales = Localize.GetSupportedLocales(onDemandSupported) ?? new List<string>();
                var primaryLocale = SupportedLocales.FirstOrDefault();

                // For a new user whose selected country equals this code, the derived primary is
                // discarded so the user is asked to confirm or pick a language.
                if (isNewUser && ConfigBuilder.SelectedCountry.Equals("CAQ"))
                {
                    primaryLocale = null;
                }

                if(primaryLocale == null)
                {
                    // Records the device culture and the chosen country as an analytics event
                    // before prompting.
                    Dictionary<string, string> properties = new Dictionary<string, string>();
                    properties.Add("primaryLanguage", Localize.GetCurrentCultureInfo().Name);
                    properties.Add("CountrySelected", SelectedRegion?.Country);
                    IoCRegistry.Locate<IAnalyticsService>()?.TrackEventInBackground("App selected region not supported", properties);

                    List<LanguageSelection> langSelections = new List<LanguageSelection>{ };

                    //Convert a string language to LanguageSelection
                    foreach (var lang in onDemandSupported)
                    {
                        // Codes that CultureInfo rejects are skipped, so langSelections can be
                        // shorter than the configured list, or empty.
                        CultureInfo culture = null;
                        try
                        {
                            culture = new System.Globalization.CultureInfo(lang);
                            langSelections.Add(new LanguageSelection(culture));
                        }
                        catch
                        {
                            //We have nothing to do if it fails
                        }

                    }
                    if (!langSelections.Any())
                    {
                        LogError("No Valid Languages Available In Country: " + SelectedRegion?.Country);
                        await notificationService.AlertAsync(AppResources.RegionSelectorErrorTitle, AppResources.RegionSelectorUnableToSet, AppResources.Ok);
                        return;
                    }

                    // One candidate gets a yes/cancel confirmation; several go to a list modal
                    // where at least one must be picked.
                    if (langSelections.Count == 1) //There is only one to select from
                    {
                        var alert = new AlertEventArgs
                        {
                            Title = AppResources.LanguageSelectTitle,
                            Message = string.Format(AppResources.LanguageSelectMessageFormat, SelectedRegion.DisplayName, langSelections.First().DisplayName),
                            Buttons = new List<AlertButtonConfig>
                            {
                                new AlertButtonConfig(AlertButtonType.Confirm, AppResources.Yes),
                                new AlertButtonConfig(AlertButtonType.Cancel, AppResources.CancelLbl)
                            }
                        };

                        var alertResult = await notificationService.AlertAsync(alert);

                        // A null result or Cancel stores false under IsLocaleSelectedKey and stops
                        // before any locale is stored or culture applied.
                        if (alertResult == null || alertResult.ButtonType == AlertButtonType.Cancel)
                        {
                            LocaleSelected(false);
                            LocalPreferences.Set(IsLocaleSelectedKey, false);
                            return;
                        }

                        primaryLocale = langSelections.First().Code;
                        // The confirmed code is appended, so it sits after any locales mapped
                        // earlier rather than first.
                        SupportedLocales.Add(primaryLocale);
                    }
                    else
                    {
                        var navigationParameters = new ListModalViewModel.ListModalVmParameter
                        {
                            Title = AppResources.LanguageMultiSelectTitle,
                            Messages = new List<string> {string.Format(AppResources.LanguageMultiSelectMessageFormat, SelectedRegion.DisplayName)},
                            EnableOkButton = false,
                            MinNumberToSelect = 1,
                            EnableCancel = true,
                            ListItems = new List<ListModalViewModel.ListModalItem> { }
                        };

                        foreach (var lang in langSelections)
                        {
                            navigationParameters.ListItems.Add(new ListModalViewModel.ListModalItem
                            {
                                Text = lang.DisplayName,
                                Object = lang,
                                ImageSource = null,
                                IsSelected = false
                            });
                        }

                        var alertResult = await navigationService.NavigateToModalForResult<ListModalViewModel>(navigationParameters);
                        // Anything but a Positive result is treated as a cancel.
                        if (alertResult == null || alertResult.Result != ModalResultMessage.ModalResultStatus.Positive)
                        {
                            LocaleSelected(false);
                            LocalPreferences.Set(IsLocaleSelectedKey, false);
                            return;
                        }

                        var selectedItems = alertResult.ResultData as List<ListModalViewModel.ListModalItem>;
                        // Only the first selected item is used; if the result data is not a list
                        // or is empty, primaryLocale ends up null and the check further down
                        // returns before anything is stored.
                        LanguageSelection languageSelection = selectedItems?.FirstOrDefault()?.Object as LanguageSelection;
                        primaryLocale = languageSelection?.Code;

                        // Example: with ["fr-CA"] and en-CA chosen, the list becomes ["en-CA",
                        // "fr-CA"]; a code that is already first is not inserted again.
                        if (!string.Equals(SupportedLocales.FirstOrDefault(), primaryLocale))
                        {
                            SupportedLocales.Insert(0, primaryLocale);
                        }
                    }
                }

                if (primaryLocale == null)
                {
                    return;
                }

                // The primary locale is persisted as a user attribute and in IDMDefaults before
                // the culture is applied.
                await ConfigBuilder.AddUserAttribute(LocaleKey, primaryLocale);
                IDMDefaults.PrimaryLocale = primaryLocale;

                // BeginInvokeOnMainThread only queues this work, so LocaleSelected(true) and the
                // user property below can run before the new culture is in place.
                Device.BeginInvokeOnMainThread(() =>
                {
                    //Set SupportedLocales Culture
                    CultureInfo culture = Localize.SetUserSupportedLocales(SupportedLocales);

                    BundleResourceManager.SetCulture(culture);
                    AppResources.Culture = culture;
                });

                LocaleSelected(true);

                //set the primary locale as a user property
                EventLogService.SetUserProperty("primary_locale", primaryLocale);
            }
        }

        protected void GetSupportedLocalesFromConfiguredRegion()
        {
            var configuredLoginBundle = ConfigBuilder.GetConfiguredRegion();
            // Matches the configured region's country against RegionList case-insensitively; a
            // missing country on either side, or no match, yields null.
            var selectedRegion = ConfigBuilder.RegionList?.FirstOrDefault(region => configuredLoginBundle?.Country != null && region?.Country != null && region.Country.Equals(configuredLoginBundle.Country, StringComparison.OrdinalIgnoreCase));

            // Runs in the background as a returning user, so the new-user prompt rule does not
            // apply; exceptions are logged, not rethrown.
            GetSupportedLocalesAsync(false, selectedRegion).ContinueWithExceptionLogging("something went wrong with supported locales");
        }

        protected Task<ContentfulArticle> GetContentFulArticle(string id)
        {
            // The current culture name is the primary locale; e.g. culture en-US with content
            // languages [en-US, fr-CA] gives fallbacks [fr-CA].
            var googleLocaleFormat = Localize.GetCurrentCultureInfo().Name;

            List<string> contentLanguageList = ContentService.GetContentLanguageList();
            if (contentLanguageList == null || !contentLanguageList.Any())
            {
                // Falls back to the single language Localize reports when the content service
                // gives none.
                contentLanguageList = new List<string> { (Localize.GetLanguage()) };
            }

            // Removes the primary from the fallbacks so it is not requested twice; List.Remove
            // drops only the first occurrence.
            contentLanguageList.Remove(googleLocaleFormat);

            return ContentfulService.GetArticleFromContentMaster(id, googleLocaleFormat, contentLanguageList, CountryName);
        }
    }
}
