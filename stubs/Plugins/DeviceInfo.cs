// Stand-in for Xam.Plugin.DeviceInfo (not served by any registry): this machine's name and system.
using System;

namespace Plugin.DeviceInfo
{
	public static class CrossDeviceInfo
	{
		public static DeviceInfoImplementation Current { get; } = new DeviceInfoImplementation();
	}

	public class DeviceInfoImplementation
	{
		public string Model => Environment.MachineName;
		public string Version => Environment.OSVersion.VersionString;
	}
}
