// Stand-in for Xam.Plugin.Media (not served by any registry): the camera and the photo library hand
// back a copy of the first picture in the folder that PLUGIN_MEDIA_FOLDER names; without that folder
// the phone has neither. Initialize ends on a later turn of the UI thread, as a device's camera setup does.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
	public enum CameraDevice { Rear, Front }

	public enum PhotoSize { Medium, Large }

	public class PickMediaOptions
	{
		public int CompressionQuality { get; set; }
		public PhotoSize PhotoSize { get; set; }
	}

	public class StoreCameraMediaOptions : PickMediaOptions
	{
		public CameraDevice DefaultCamera { get; set; }
		public bool SaveToAlbum { get; set; }
	}

	public class MediaFile
	{
		public string Path { get; set; }
	}

	public interface IMedia
	{
		Task<bool> Initialize();
		bool IsCameraAvailable { get; }
		bool IsTakePhotoSupported { get; }
		bool IsPickPhotoSupported { get; }
		Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
		Task<MediaFile> PickPhotoAsync(PickMediaOptions options);
	}
}

namespace Plugin.Media
{
	public static class CrossMedia
	{
		public static IMedia Current { get; } = new FolderMedia();
	}

	class FolderMedia : IMedia
	{
		static string Folder => Environment.GetEnvironmentVariable("PLUGIN_MEDIA_FOLDER");

		public async Task<bool> Initialize() { await Task.Yield(); return true; }
		public bool IsCameraAvailable => Directory.Exists(Folder ?? string.Empty);
		public bool IsTakePhotoSupported => IsCameraAvailable;
		public bool IsPickPhotoSupported => IsCameraAvailable;
		public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => CopyPicture();
		public Task<MediaFile> PickPhotoAsync(PickMediaOptions options) => CopyPicture();

		static Task<MediaFile> CopyPicture()
		{
			var path = Path.GetTempFileName();
			File.Copy(Directory.GetFiles(Folder).OrderBy(file => file).First(), path, true);
			return Task.FromResult(new MediaFile { Path = path });
		}
	}
}
