/*
 * Presents a modal form for composing a post with a picture, text, optional location and a public
 * or private setting, then uploads it and can forward it to Facebook. Tapping the image offers
 * camera or library. The chosen path goes to ImageFile and to a CropView, which calls Refresh back
 * to resize that file in place and set hasPicture. SharePost checks picture, text, Facebook token
 * and location in that order, hiding the loading dialog before each early return. It then sends
 * the base64 image in a string dictionary and, on success, broadcasts "ShowPosts" and closes the
 * modal.
 */
using System;
using System.IO;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.Generic;

namespace QuavoRia
{
	public partial class NewPostModalPage : ContentPage
	{
		/// <summary>
		/// Set true only by Refresh after a successful resize; SharePost refuses to send while it
		/// is false.
		/// </summary>
		bool hasPicture;
		/// <summary>
		/// Cached by SetupMediaPicker so the media plugin is initialized only once per page
		/// instance.
		/// </summary>
		IMedia _mediaPicker;
		/// <summary>
		/// Path of the last taken or picked photo; Refresh overwrites this file with the resized
		/// image and SharePost reads it back for upload.
		/// </summary>
		string ImageFile;

		public NewPostModalPage()
		{
			InitializeComponent ();

			ToolbarItems.Add(new ToolbarItem { Priority = 0, Order = ToolbarItemOrder.Secondary,
				Text = "Cancel", Command = new Command(CancelPost)
			});

			ToolbarItems.Add(new ToolbarItem { Priority = 1, Order = ToolbarItemOrder.Secondary,
				Text = "Share", Command = new Command(SharePost)
			});

			// Turning public off disables the Facebook switch, and SharePost also requires both
			// switches on before posting to Facebook.
			publicSwitch.Toggled += (object sender, ToggledEventArgs e) => 
			{
				if (!publicSwitch.IsToggled) {
					facebookSwitch.IsEnabled = false;	
				} else {
					facebookSwitch.IsEnabled = true;
				}
			};

			TapGestureRecognizer imageViewTapGestureRecognizer = new TapGestureRecognizer ();
			imageViewTapGestureRecognizer.Tapped += async (object sender, System.EventArgs e) => {
				// Cancel or dismissing returns something other than the two option strings, so
				// neither branch runs.
				var action = await DisplayActionSheet("Would you like to take or choose a picture?", "Cancel", null, "Take picture", "Choose picture");

				if (action == "Take picture")
					takePicture();
				else if (action == "Choose picture")
					choosePicture();
			};

			imageView.GestureRecognizers.Add (imageViewTapGestureRecognizer);
		}

		protected override async void OnAppearing ()
		{
			base.OnAppearing ();

			Console.WriteLine("selectedProductSerial: {0}", Settings.SelectedProductSerial);

			// With no products the page shows an alert and then closes itself.
			if (App.MyProducts.Count == 0) {
				await DisplayAlert ("You don't have any products and can't make new posts", string.Empty, "OK");
				CancelPost ();
			}
		}

		protected override void OnDisappearing ()
		{
			base.OnDisappearing ();
		}

		void CancelPost ()
		{
			Navigation.PopModalAsync ();
		}
			
		async void SharePost ()
		{
			// Every early return below hides this loading dialog before showing its alert.
			UserDialogs.Instance.ShowLoading ("Sharing post");

			if (!hasPicture)
			{
				UserDialogs.Instance.HideLoading ();
				await DisplayAlert ("You need to add a picture before you can share your post", string.Empty, "OK");
				return;
			}

			if (string.IsNullOrEmpty (textEntry.Text)) {
				UserDialogs.Instance.HideLoading ();
				await DisplayAlert ("You need to add some text before you can share your post", string.Empty, "OK");
				textEntry.Focus ();
				return;
			}

			// An empty token stops the share; answering Yes opens MyProfilePage and still returns,
			// so the user must tap Share again afterwards.
			if (facebookSwitch.IsToggled && publicSwitch.IsToggled && Settings.FacebookToken.Length == 0) {
				UserDialogs.Instance.HideLoading ();
				var yes = await DisplayAlert ("You have not authenticated with Facebook.", "Would you like to do so now?", "Yes", "No");

				if (yes) {
					await Navigation.PushModalAsync (new NavigationPage(new MyProfilePage()));
				} else {
					facebookSwitch.IsToggled = false;
				}

				return;
			}

			var location = string.Empty;

			if (locationSwitch.IsToggled)
			{
				location = await GetCurrentLocation ();

				// GetCurrentLocation returns an empty string when geolocation is unavailable or
				// throws, which is treated as failure here.
				if (string.IsNullOrEmpty(location))
				{
					UserDialogs.Instance.HideLoading ();
					await DisplayAlert ("Unable to get location. Disable 'Include location'", string.Empty, "OK");
					return;
				}
			}

			byte[] imageBytes = File.ReadAllBytes(ImageFile);
			string base64Image = Convert.ToBase64String(imageBytes);

			// Access is sent as the string "1" for public and "0" for private.
			var access = 1;

			if (!publicSwitch.IsToggled)
				access = 0;

			var post = new Dictionary<string, string>
			{
				{ "productId", Settings.SelectedProductSerial },
				{ "title", string.Empty },
				{ "text", textEntry.Text },
				{ "imageData", base64Image },
				{ "location", location },
				{ "access", string.Format("{0}", access) },
				{ "AppInfo", Utils.GetUserAgent() }
			};

			var success = true;

			// An empty response counts as failure; otherwise it is the JSON read below for the
			// Facebook message.
			var result = await WebService.SharePost (post);

			if (string.IsNullOrEmpty (result))
				success = false;

			UserDialogs.Instance.HideLoading ();

			if (!success)
				await DisplayAlert ("Post error", "Could not add your post, please try again", "OK");
			else {
				await DisplayAlert ("Post success", "Your post has been added", "OK");
				MessagingCenter.Send(this, "ShowPosts");

				if (facebookSwitch.IsToggled && publicSwitch.IsToggled)
				{
					// Expects "text" and "image" keys in the response; the image value is appended
					// to the service's /image/ path.
					var res = JsonConvert.DeserializeObject<Dictionary<string, string>> (result);

					var facebookPost = new Dictionary<string, string>
					{
						{ "message", string.Format("{0} {1}", res["text"], "#welovebwf") },
						{ "source", string.Format("{0}/image/{1}", Constants.WebServiceUrl, res["image"]) }
					};
						
					var service = DependencyService.Get<IFacebookShare> (DependencyFetchTarget.GlobalInstance);

					service.Share (facebookPost);
				}

				await Navigation.PopModalAsync ();
			}
		}

		async Task SetupMediaPicker ()
		{
			if (_mediaPicker != null)
				return;

			await CrossMedia.Current.Initialize();

			_mediaPicker = CrossMedia.Current;
		}

		void Refresh()
		{
			Console.WriteLine ("Refresh");

			try
			{
				// A null ImageFile throws here and lands in the catch, leaving hasPicture false.
				if (ImageFile.Length > 0) {
					var contents = File.ReadAllBytes(ImageFile);
					var resized = ImageResizer.ResizeImage(contents, Constants.ImageWidth, Constants.ImageHeight);

					var stream = new MemoryStream(resized);

					imageView.Source = ImageSource.FromStream(() => { return stream; });

					// FileMode.Create truncates, so the original photo file is replaced by the
					// resized bytes.
					using (var outStream = new FileStream(ImageFile, FileMode.Create, FileAccess.Write))
					{
						stream.WriteTo(outStream);
					}

					// This is set only after the resize and rewrite succeed. A failure clears it, so
					// Share asks for a picture, and is logged.
					hasPicture = true;
				}
			}
			catch (Exception e)
			{
				hasPicture = false;
				Console.WriteLine (e.Message);
			}
		}

		async void takePicture ()
		{
			await Task.Delay (100);

			await SetupMediaPicker ();

			if (CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported) {
				try
				{
					// Any exception here is only logged, leaving ImageFile and hasPicture as they
					// were.
					var file = await _mediaPicker.TakePhotoAsync(new StoreCameraMediaOptions
					{
						DefaultCamera = CameraDevice.Front,
						CompressionQuality = Constants.ImageCompression,
						PhotoSize = PhotoSize.Large,
						SaveToAlbum = true,
					});

					ImageFile = file.Path;

					// CropView receives Refresh as its callback, which resizes the chosen file and
					// sets hasPicture.
					await Navigation.PushModalAsync (new CropView (ImageFile, Refresh));
				}
				catch (Exception e)
				{
					Console.WriteLine (e.Message);
				}
			} else {
				await DisplayAlert ("No camera available", string.Empty, "OK");
				return;
			}
		}

		async void choosePicture ()
		{
			await Task.Delay (100);

			await SetupMediaPicker ();

			// Only pick support is checked here; unlike takePicture, no camera is needed.
			if (CrossMedia.Current.IsPickPhotoSupported) {
				try
				{
					var file = await _mediaPicker.PickPhotoAsync(new PickMediaOptions()
					{
						CompressionQuality = Constants.ImageCompression,
						PhotoSize = PhotoSize.Large,
					});

					ImageFile = file.Path;

					await Navigation.PushModalAsync (new CropView (ImageFile, Refresh));
				}
				catch (Exception e)
				{
					Console.WriteLine (e.Message);
				}
			} else {
				await DisplayAlert ("Photo library not available", string.Empty, "OK");
				return;
			}
		}

		public async Task<string> GetCurrentLocation ()
		{
			var result = string.Empty;
			var locator = CrossGeolocator.Current;

			if (locator.IsGeolocationAvailable) {
				try
				{
					// Accuracy is in meters, and GetPositionAsync waits up to 10000 milliseconds.
					locator.DesiredAccuracy = 50;

					var position = await locator.GetPositionAsync (10000);

					// Produces latitude and longitude separated by one space, for example "51.5
					// -0.12".
					result = string.Format ("{0} {1}", position.Latitude, position.Longitude);
				}
				catch (Exception e)
				{
					Console.WriteLine("Unable to get location, may need to increase timeout: " + e);
				}
			}

			return result;
		}
	}
}
