using System.Collections.Generic;
using System.Threading.Tasks;
using LaunchDarkly.Sdk.Client.Interfaces;

namespace LANBEREX.Common.Mobile.Core.Services.FeatureFlag
{
	/// <summary>
	/// Launch Darkly Feature Flag service, WHosts the client
	/// https://github.com/launchdarkly/dotnet-client-sdk
	/// </summary>
	public interface IFeatureFlagService
	{
		/// <summary>
		/// Identifies the specified user id.
		/// </summary>
		/// <param name="userID">The User identifier.  Will be used for keeping track of this user (required)</param>
		/// <param name="environment">Environment, defaults to production</param>
		/// <param name="country">Country.</param>
		/// <param name="userAttributes">General purpose user attributes such as First Name, Last Name, Email, Description, Location, etc...</param>
		void Identify(string userID, string environment, string country,
			Dictionary<string, string> userAttributes = null);


		/// <summary>
		/// Identify the user.  For the first time running the application
		/// </summary>
		/// <param name="userID">The User identifier.  Will be used for keeping track of this user (required)</param>
		/// <param name="environment">Environment, defaults to production</param>
		/// <param name="country">Country.</param>
		/// <param name="userAttributes">General purpose user attributes such as First Name, Last Name, Email, Description, Location, etc...</param>
		Task IdentifyAsync(string userID, string environment, string country,
			Dictionary<string, string> userAttributes = null);

		/// <summary>
		/// Gets a Boolean feature flag value.
		/// </summary>
		/// <returns>The boolean value.</returns>
		/// <param name="key">The feature flag key that corresponds to this feature flag.</param>
		/// <param name="defaultValue">Defaults to false.  Value to return if the flag is not found.</param>
		bool GetBool(string key, bool defaultValue = false);

		/// <summary>
		/// Gets the int feature flag value.
		/// </summary>
		/// <returns>The int.</returns>
		/// <param name="key">The feature flag key that corresponds to this feature flag.</param>
		/// <param name="defaultValue"> Defaults to zero.  Value to return if the flag is not found.</param>
		int GetInt(string key, int defaultValue = 0);

		/// <summary>
		/// Gets a float feature flag value.
		/// </summary>
		/// <returns>The float.</returns>
		/// <param name="key">The feature flag key that corresponds to this feature flag.</param>
		/// <param name="defaultValue">Defaults to 0.0f.  Value to return if the flag is not found.</param>
		float GetFloat(string key, float defaultValue = 0.0f);

		/// <summary>
		/// Gets the feature flag string value.
		/// </summary>
		/// <returns>The string.</returns>
		/// <param name="key">The feature flag key that corresponds to this feature flag.</param>
		/// <param name="defaultValue">Defaults to null.  Value to return if the flag is not found.</param>
		string GetString(string key, string defaultValue = null);

		/// <summary>
		/// Gets the feature flag value as JSON type.
		/// </summary>
		/// <returns>The json.</returns>
		/// <param name="key">The feature flag key that corresponds to this feature flag.</param>
		/// <param name="defaultValue">Defaults to null.  Value to return if the flag is not found.</param>
		T GetJson<T>(string key, T defaultValue = default(T));

		/// <summary>
		/// Sets the global default value, which will be returned for any flag key where the default value is null.
		/// </summary>
		/// <param name="key">The feature flag key that corresponds to this feature flag.</param>
		/// <param name="defaultValue">Generic value to return if the flag is not found.</param>
		void SetDefaultValue<T>(string key, T defaultValue);


		/// <summary>
		/// Event that is raised whenever a flag value is changed during this aplication session.
		/// </summary>
		event System.EventHandler<FlagValueChangeEvent> FlagChanged;

		/// <summary>
		/// Control if client is using offline mode and no FF data is pulled down (pass null value for default behavior)
		/// </summary>
		/// <param name="isOffline">If set to <c>true</c> is offline.</param>
		Task SetOfflineMode(bool isOffline);

		/// <summary>
		/// Removes the user attribute async.
		/// </summary>
		/// <returns>The user attribute removal async.</returns>
		/// <param name="key">Key.</param>
		Task RemoveUserAttribute(string userAttributeKey);

		/// <summary>
		/// Adds the user attribute async.
		/// </summary>
		/// <returns>The user attribute async.</returns>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		Task AddUserAttribute(string userAttributeKey, string userAttributeValue);

		/// <summary>
		/// Adds the user attributes async.
		/// </summary>
		/// <returns>The user attributes async.</returns>
		/// <param name="attributes">Attributes.</param>
		Task AddUserAttributes(List<KeyValuePair<string, string>> attributes);

		/// <summary>
		/// Remove all the previous attributes and set the new user with these given attributes
		/// </summary>
		/// <returns>The user attributes async.</returns>
		/// <param name="attributes">Attributes.</param>
		Task OverwriteUserAttributes(List<KeyValuePair<string, string>> attributes);

	}

}
