// Stand-in for Firebase Remote Config (Firebase.RemoteConfig, the static FirebaseRemoteConfig API): only the members the
// game calls. There is no server: a fetch completes at once with no remote values, so every value read is the
// default the game set (or empty for a key without one).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.RemoteConfig
{
	public enum LastFetchStatus
	{
		Success,
		Failure,
		Pending
	}

	public enum FetchFailureReason
	{
		Invalid,
		Throttled,
		Error
	}

	public struct ConfigSettings
	{
		public bool IsDeveloperMode { get; set; }
	}

	public sealed class ConfigInfo
	{
		internal ConfigInfo(LastFetchStatus status)
		{
			LastFetchStatus = status;
		}

		public LastFetchStatus LastFetchStatus { get; private set; }

		/// <summary>A fetch here never fails, so there is no reason to report.</summary>
		public FetchFailureReason LastFetchFailureReason
		{
			get { return FetchFailureReason.Invalid; }
		}

		/// <summary>A fetch here is never throttled.</summary>
		public DateTime ThrottledEndTime
		{
			get { return DateTime.MinValue; }
		}
	}

	public struct ConfigValue
	{
		private readonly string value;

		internal ConfigValue(string value)
		{
			this.value = value;
		}

		public string StringValue
		{
			get { return value ?? string.Empty; }
		}

		public long LongValue
		{
			get { return StringValue.Length == 0 ? 0 : long.Parse(StringValue, CultureInfo.InvariantCulture); }
		}
	}

	public static class FirebaseRemoteConfig
	{
		private static readonly Dictionary<string, string> defaults = new Dictionary<string, string>();
		private static LastFetchStatus lastFetchStatus = LastFetchStatus.Pending;

		static FirebaseRemoteConfig()
		{
			StubEngine.Resetting += () =>
			{
				defaults.Clear();
				lastFetchStatus = LastFetchStatus.Pending;
				Settings = new ConfigSettings();
			};
		}

		public static ConfigSettings Settings { get; set; }

		public static ConfigInfo Info
		{
			get { return new ConfigInfo(lastFetchStatus); }
		}

		public static void SetDefaults(IDictionary<string, object> defaultValues)
		{
			defaults.Clear();
			foreach (KeyValuePair<string, object> pair in defaultValues)
				defaults[pair.Key] = ToConfigString(pair.Value);
		}

		/// <summary>The server holds no values: the fetch succeeds at once with nothing new.</summary>
		public static Task FetchAsync(TimeSpan cacheExpiration)
		{
			lastFetchStatus = LastFetchStatus.Success;
			Debug.Log("[remote-config] fetch: no server values, " + defaults.Count + " defaults in use");
			return Task.CompletedTask;
		}

		/// <summary>Nothing was fetched that could replace a default; the (empty) fetched set is now active.</summary>
		public static bool ActivateFetched()
		{
			return true;
		}

		public static ConfigValue GetValue(string key)
		{
			string value;
			defaults.TryGetValue(key, out value);
			return new ConfigValue(value);
		}

		private static string ToConfigString(object value)
		{
			if (value == null)
				return string.Empty;
			if (value is bool)
				return (bool)value ? "true" : "false";
			IFormattable formattable = value as IFormattable;
			return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
		}
	}
}
