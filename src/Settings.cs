/*
 * Keeps the session, the two post-sync timestamps and the chosen product in the device's settings
 * store through CrossSettings. Each property reads and writes one key named after itself. Unset
 * keys give defaults: "0" for the timestamps, so a first sync starts from zero, false for
 * IsLoggedIn and empty strings elsewhere.
 */
using Plugin.Settings;

namespace QuavoRia
{
	/// <summary>
	/// The app's stored state, kept through CrossSettings so that a restart finds it.
	/// </summary>
	public static class Settings
	{
		public static string PostModifiedTimestamp
		{
			// Timestamps stay as the server's strings and go back unchanged into sync paths.
			get { return CrossSettings.Current.GetValueOrDefault(nameof(PostModifiedTimestamp), "0"); }
			set { CrossSettings.Current.AddOrUpdateValue(nameof(PostModifiedTimestamp), value); }
		}

		public static string ProductPostModifiedTimestamp
		{
			get { return CrossSettings.Current.GetValueOrDefault(nameof(ProductPostModifiedTimestamp), "0"); }
			set { CrossSettings.Current.AddOrUpdateValue(nameof(ProductPostModifiedTimestamp), value); }
		}

		public static bool IsLoggedIn
		{
			get { return CrossSettings.Current.GetValueOrDefault(nameof(IsLoggedIn), false); }
			set { CrossSettings.Current.AddOrUpdateValue(nameof(IsLoggedIn), value); }
		}

		public static string Lease
		{
			// An empty Lease still forms request paths, such as products/ with nothing after it.
			get { return CrossSettings.Current.GetValueOrDefault(nameof(Lease), string.Empty); }
			set { CrossSettings.Current.AddOrUpdateValue(nameof(Lease), value); }
		}

		public static string Username
		{
			get { return CrossSettings.Current.GetValueOrDefault(nameof(Username), string.Empty); }
			set { CrossSettings.Current.AddOrUpdateValue(nameof(Username), value); }
		}

		public static string FacebookToken
		{
			get { return CrossSettings.Current.GetValueOrDefault(nameof(FacebookToken), string.Empty); }
			set { CrossSettings.Current.AddOrUpdateValue(nameof(FacebookToken), value); }
		}

		public static string SelectedProductSerial
		{
			get { return CrossSettings.Current.GetValueOrDefault(nameof(SelectedProductSerial), string.Empty); }
			set { CrossSettings.Current.AddOrUpdateValue(nameof(SelectedProductSerial), value); }
		}
	}
}
