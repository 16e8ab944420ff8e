// Stand-in for Xam.Plugins.Settings (not served by any registry): settings kept as key=value lines in
// the file that PLUGIN_SETTINGS_FILE names (by default in this user's application data).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Plugin.Settings
{
	public static class CrossSettings
	{
		public static SettingsImplementation Current { get; } = new SettingsImplementation();
	}

	public class SettingsImplementation
	{
		readonly string path = Environment.GetEnvironmentVariable("PLUGIN_SETTINGS_FILE")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "settings.txt");

		Dictionary<string, string> Load() => File.Exists(path)
			? File.ReadAllLines(path).Select(line => line.Split(new[] { '=' }, 2)).ToDictionary(pair => pair[0], pair => pair[1])
			: new Dictionary<string, string>();

		public T GetValueOrDefault<T>(string key, T defaultValue) =>
			Load().TryGetValue(key, out var value) ? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture) : defaultValue;

		public bool AddOrUpdateValue<T>(string key, T value)
		{
			var settings = Load();
			settings[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
			File.WriteAllLines(path, settings.Select(pair => $"{pair.Key}={pair.Value}"));
			return true;
		}
	}
}
