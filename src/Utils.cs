/*
 * Builds a user agent from the app's assembly version and the device model and OS version.
 */
using Plugin.DeviceInfo;

namespace QuavoRia
{
	public static class Utils
	{
		public static string GetUserAgent()
		{
			return $"QuavoRia/{typeof(App).Assembly.GetName().Version} ({CrossDeviceInfo.Current.Model}; {CrossDeviceInfo.Current.Version})";
		}
	}
}
