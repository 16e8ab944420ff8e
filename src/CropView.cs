/*
 * Builds a page that shows an image file. On Crop, it overwrites that file with the file's largest
 * centred square, re-encoded as JPEG at Constants.ImageCompression quality, then pops itself as a
 * modal page and runs the callback.
 */
using System;
using System.IO;
using SkiaSharp;
using Xamarin.Forms;

namespace QuavoRia
{
	/// <summary>
	/// Shows a picture; on confirm, crops the file to its centre square, closes and calls back.
	/// </summary>
	public class CropView : ContentPage
	{
		public CropView(string imageFile, Action cropped)
		{
			Title = "Crop";

			var cropButton = new Button { Text = "Crop" };
			cropButton.Clicked += async (sender, e) =>
			{
				using (var original = SKBitmap.Decode(imageFile))
				{
					var size = Math.Min(original.Width, original.Height);
					var square = new SKBitmap();
					// For a 640 by 480 picture, size is 480 and the square starts at x 80, y 0.
					original.ExtractSubset(square, SKRectI.Create((original.Width - size) / 2, (original.Height - size) / 2, size, size));
					using (var image = SKImage.FromBitmap(square))
					using (var data = image.Encode(SKEncodedImageFormat.Jpeg, Constants.ImageCompression))
					{
						File.WriteAllBytes(imageFile, data.ToArray());
					}
				}

				await Navigation.PopModalAsync();
				cropped();
			};

			Content = new StackLayout { Children = { new Image { Source = ImageSource.FromFile(imageFile), HeightRequest = 300 }, cropButton } };
		}
	}
}
