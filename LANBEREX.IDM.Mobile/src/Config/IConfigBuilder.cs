/*
 * Contract for app configuration and region state: sync and async builds, the selectable region
 * list and the chosen region and country, the LD outage status, the feature flag service, and
 * setting the user and adding user attributes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Services.FeatureFlag;
using LANBEREX.Docstore.Models;

namespace LANBEREX.IDM.Mobile.Config
{
    public interface IConfigBuilder
    {
        void Build();

        Task BuildAsync();

        bool IsPreGlobalizationUser(IdmUser user);

        System.Collections.ObjectModel.ObservableCollection<RegionSelection> RegionList { get; }

        RegionSelection SelectedRegionSelection { get; }

        string SelectedCountry { get; }

        LdOutageModel LdOutageStatus { get; set; }


        Task SetLdOutageValueAsync();

        IFeatureFlagService GetAppConfiguration();

        Task SetUser(string userID, List<KeyValuePair<string, string>> attributes);

        Task SetRegion(RegionSelection selection);

        Task ClearRegion();

        RegionSelection GetConfiguredRegion();

        bool IsRegionConfigured();

        /// <summary>
        /// The result carries a status next to the suggestion, so callers can tell a failure, no
        /// response and no match apart.
        /// </summary>
        Task<RegionSuggestionResult> GetSuggestedRegion();

        Task AddUserAttributes(List<KeyValuePair<string, string>> attributes);

        Task AddUserAttribute(string key, string value);
    }
}
