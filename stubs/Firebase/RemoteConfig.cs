// Stand-in for Firebase Remote Config (Firebase.RemoteConfig, the static FirebaseRemoteConfig API): only the members the
// game calls. The console's values are a JSON file (an object, key → value) that the setting FIREBASE_REMOTE_CONFIG_FILE
// names: a fetch reads it at once (without the setting there are no remote values), ActivateFetched makes them the
// values read, and a key the file does not give reads as the default the game set (or empty for a key without one).
// A value that is not a JSON string is read as its JSON text (1, 1800.5, {"banner":"1"}).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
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

		/// <summary>A fetch here fails only when the file cannot be read.</summary>
		public FetchFailureReason LastFetchFailureReason
		{
			get { return LastFetchStatus == LastFetchStatus.Failure ? FetchFailureReason.Error : FetchFailureReason.Invalid; }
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
		private static Dictionary<string, string> fetched = new Dictionary<string, string>();
		private static Dictionary<string, string> active = new Dictionary<string, string>();
		private static LastFetchStatus lastFetchStatus = LastFetchStatus.Pending;

		static FirebaseRemoteConfig()
		{
			StubEngine.Resetting += () =>
			{
				defaults.Clear();
				fetched = new Dictionary<string, string>();
				active = new Dictionary<string, string>();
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

		/// <summary>The console's values from the file, at once; a file that cannot be read fails the fetch.</summary>
		public static Task FetchAsync(TimeSpan cacheExpiration)
		{
			string file = Environment.GetEnvironmentVariable("FIREBASE_REMOTE_CONFIG_FILE");
			try
			{
				fetched = new Dictionary<string, string>();
				if (!string.IsNullOrEmpty(file))
					using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
						foreach (JsonProperty p in doc.RootElement.EnumerateObject())
							fetched[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
			}
			catch (Exception e)
			{
				lastFetchStatus = LastFetchStatus.Failure;
				return Task.FromException(e);
			}
			lastFetchStatus = LastFetchStatus.Success;
			Debug.Log("[remote-config] fetch: " + fetched.Count + " server values, " + defaults.Count + " defaults");
			return Task.CompletedTask;
		}

		/// <summary>The fetched values become the ones read.</summary>
		public static bool ActivateFetched()
		{
			active = fetched;
			return true;
		}

		public static ConfigValue GetValue(string key)
		{
			string value;
			if (!active.TryGetValue(key, out value))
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
