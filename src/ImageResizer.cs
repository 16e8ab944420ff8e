using SkiaSharp;

namespace QuavoRia
{
	public static class ImageResizer
	{
		/// <summary>
		/// Gives the picture scaled to width by height, as JPEG.
		/// </summary>
		public static byte[] ResizeImage(byte[] imageData, int width, int height)
		{
			using (var original = SKBitmap.Decode(imageData))
			using (var resized = original.Resize(new SKImageInfo(width, height), SKFilterQuality.High))
			using (var image = SKImage.FromBitmap(resized))
			using (var data = image.Encode(SKEncodedImageFormat.Jpeg, Constants.ImageCompression))
			{
				return data.ToArray();
			}
		}
	}
}
