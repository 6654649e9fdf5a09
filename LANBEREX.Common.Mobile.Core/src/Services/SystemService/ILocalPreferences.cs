/*
 * Typed key/value preference store with a Get and Set pair per value type, each Get taking a
 * default, plus Remove.
 */
using System;

namespace LANBEREX.Common.Mobile.Core.Services.SystemService
{
	public interface ILocalPreferences
	{
		// Get
		bool Get(string key, bool defaultValue);
		string Get(string key, string defaultValue);
		int Get(string key, int defaultValue);
		long Get(string key, long defaultValue);
		double Get(string key, double defaultValue);
		float Get(string key, float defaultValue);
		/// <summary>
		/// This Get takes a nullable default so callers can pass null for no date, while the
		/// matching Set takes a non-null value.
		/// </summary>
		DateTimeOffset? Get(string key, DateTimeOffset? defaultValue);

		// Set
		void Set(string key, bool value);
		void Set(string key, string value);
		void Set(string key, int value);
		void Set(string key, long value);
		void Set(string key, double value);
		void Set(string key, float value);
		void Set(string key, DateTimeOffset value);

		// Remove a key/value sete
		void Remove(string key);
	}
}
