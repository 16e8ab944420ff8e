// Stand-in for Xam.Plugin.Geolocator (not served by any registry): the position is the one that
// PLUGIN_GEOLOCATOR_POSITION holds ("latitude longitude"); without it there is no fix.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
	public class Position
	{
		public double Latitude { get; set; }
		public double Longitude { get; set; }
	}
}

namespace Plugin.Geolocator
{
	public static class CrossGeolocator
	{
		public static GeolocatorImplementation Current { get; } = new GeolocatorImplementation();
	}

	public class GeolocatorImplementation
	{
		public bool IsGeolocationAvailable => true;
		public double DesiredAccuracy { get; set; }

		public Task<Position> GetPositionAsync(int timeoutMilliseconds)
		{
			var position = Environment.GetEnvironmentVariable("PLUGIN_GEOLOCATOR_POSITION")?.Split(' ');
			if (position == null)
				return Task.FromException<Position>(new TaskCanceledException("No position fix"));
			return Task.FromResult(new Position { Latitude = double.Parse(position[0], CultureInfo.InvariantCulture), Longitude = double.Parse(position[1], CultureInfo.InvariantCulture) });
		}
	}
}
