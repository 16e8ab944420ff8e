/*
 * Shows the logged-in user's profile and lets them replace its picture. The user record is loaded
 * once on first appearance and fills the name, email and thumbnail. takePicture and choosePicture
 * store the photo path in ImageFile and open a CropView. The crop view calls back into
 * RefreshProfilePicture, which resizes the file, overwrites it, displays it and uploads it through
 * patchUserData. The constructor also sets Facebook auth callbacks on App and a logout that clears
 * stored settings and replaces the root page.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.Settings;
using Plugin.DeviceInfo;
using Plugin.Geolocator;

using Acr.UserDialogs;

namespace QuavoRia
{
	public partial class MyProfilePage : ContentPage
	{
		/// <summary>
		/// Set lazily by SetupMediaPicker; null means the media plugin has not been initialized
		/// yet.
		/// </summary>
		Plugin.Media.Abstractions.IMedia _mediaPicker = null;

		public MyProfilePage()
		{
			InitializeComponent();

			ToolbarItem closeToolbarItem = new ToolbarItem
			{
				Text = "Close",
				Command = new Command(Close)
			};

			this.ToolbarItems.Add(closeToolbarItem);

			version.Text = $"Version: {DependencyService.Get<IVersionInformation>().GetVersionInformation()}";

			string fbToken = Settings.FacebookToken;
			// The stored token must be non-null here; an empty token keeps the Facebook login
			// button visible.
			if(fbToken.Length > 0)
			{
				fbLoginButton.IsVisible = false;
			}

			App.OnFacebookAuthSuccess = async (SuccessToken) =>
			{
				Console.WriteLine($"SuccessToken: {SuccessToken}");
				// Saving the token here is what hides the Facebook button the next time this page
				// is constructed.
				Settings.FacebookToken = SuccessToken;

				await DisplayAlert("You have now been authenticated with Facebook", string.Empty, "OK");
			};

			App.OnFacebookAuthFailed = async () =>
			{
				Console.WriteLine("OnFacebookAuthFailed");
				await DisplayAlert("An error occurred authenticating with Facebook", string.Empty, "OK");
			};


			TapGestureRecognizer tapGestureImage = new TapGestureRecognizer();
			tapGestureImage.Tapped += async (sender, e) =>
			{
				// The result is matched against the button labels, so Cancel or dismissal falls
				// through both branches and does nothing.
				string action = await DisplayActionSheet("Would you like to take or choose a profile picture?", "Cancel", null, "Take picture", "Choose picture");

				if(action == "Take picture")
				{
					// takePicture is async void, so the handler returns while the camera flow is
					// still running.
					takePicture();
				}
				else if(action == "Choose picture")
				{
					choosePicture();
				}

			};
			image.GestureRecognizers.Add(tapGestureImage);

			logoutButton.Clicked += async (sender, e) =>
			{
				bool answer = await DisplayAlert("Are you sure you want to logout?", String.Empty, "Yes", "No");

				if(answer == true)
				{
					Settings.IsLoggedIn = false;
					Settings.Lease = String.Empty;
					Settings.Username = String.Empty;
					Settings.FacebookToken = String.Empty;
					Settings.PostModifiedTimestamp = "0";
					Settings.ProductPostModifiedTimestamp = "0";
					App.isLoggedIn = false;

					// Replacing the root page discards this page and its navigation stack before
					// the message is sent.
					Xamarin.Forms.Application.Current.MainPage = new QuavoRiaPage();

					MessagingCenter.Send(this, "ShowPages");
				}
			};
		}

		protected override void OnAppearing()
		{
			base.OnAppearing ();

			// getUserData is async void and not awaited, so HideLoading runs before the web call
			// finishes.
			UserDialogs.Instance.ShowLoading ("Loading profile");

			// The flag is set before the load starts, so returning to the page never refetches,
			// even after a failed load.
			if (!didLoadData) {
				didLoadData = true;
				getUserData();
			}

			UserDialogs.Instance.HideLoading ();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}
		private User user;
		bool didLoadData = false;

		async void getUserData()
		{

			user = await WebService.GetUserData();
			Console.WriteLine($"user.aux: {user.aux}");

			// Falls back to the bundled placeholder when aux lacks "image" or its value is null or
			// empty.
			if (!user.aux.ContainsKey ("image") || user.aux ["image"] == null || user.aux ["image"].Length == 0) {
				//IF IMAGE URL IS NULL OR THERE IS NO IMAGE URL;
				image.Source = "nopicture.png";
			} else {
				// The URL is built as WebServiceUrl/imageThumb/<image>/<lease>, with caching off
				// so every load fetches it again.
				image.Source = new UriImageSource {
					Uri = new Uri (string.Format ("{0}/imageThumb/{1}/{2}", Constants.WebServiceUrl, user.aux ["image"], Settings.Lease)),
					CachingEnabled = false
				};
			}

			name.Text = user.name;
			email.Text = user.email;
		}

		string ImageFile;

		/// <summary>
		/// Requires user to be loaded by getUserData and ImageFile to be non-null; a non-empty path
		/// attaches the file as base64.
		/// </summary>
		async void patchUserData() {

			if(ImageFile.Length > 0) {
				byte[] imageBytes = File.ReadAllBytes (ImageFile);
				user.imageData = Convert.ToBase64String (imageBytes);
			}
				
			user.password = String.Empty;

			var didUpdate = await WebService.PatchUserData (user);

			if(didUpdate) {
				await DisplayAlert ("Your profile is updated", String.Empty, "OK");
			} else {
				await DisplayAlert ("An error occurred while updating your profile. Please try again", String.Empty, "OK");
			}
		}

		private void Close ()
		{
			Navigation.PopModalAsync (true);
		}

		async Task SetupMediaPicker()
		{
			// Initialization runs only once; later calls return immediately.
			if (_mediaPicker != null)
				return;

			await Plugin.Media.CrossMedia.Current.Initialize();
			_mediaPicker = Plugin.Media.CrossMedia.Current;
		}
			
		void RefreshProfilePicture()
		{
			try {
				// Order matters: the resized bytes overwrite the original file before
				// patchUserData reads it back, so the upload carries the resized image.
				if(ImageFile.Length > 0) {
					byte[] imageBytes = File.ReadAllBytes (ImageFile);
					byte[] data = ImageResizer.ResizeImage(imageBytes, Constants.ImageWidth, Constants.ImageHeight);
					MemoryStream stream = new MemoryStream(data);
					image.Source = ImageSource.FromStream(() => stream);
					using (FileStream fileStream = new System.IO.FileStream (ImageFile, System.IO.FileMode.Create, System.IO.FileAccess.Write)) {
						stream.WriteTo(fileStream);
					}		
					// patchUserData is async void, so its failures are not caught by this try
					// block.
					patchUserData();
				}
			} catch (Exception ex) {
				Console.WriteLine (ex.Message);
			}
		}

		async void takePicture() {
			// SetupMediaPicker is awaited, so _mediaPicker is set before TakePhotoAsync runs.
			await SetupMediaPicker ();

			if (Plugin.Media.CrossMedia.Current.IsCameraAvailable && Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
			{
				try {
					var file = await _mediaPicker.TakePhotoAsync (new Plugin.Media.Abstractions.StoreCameraMediaOptions {
						DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear,
						CompressionQuality = Constants.ImageCompression,
						PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium
					});
					// If file is null, reading Path throws and the catch below only logs it.
					ImageFile = file.Path;
					// CropView is given RefreshProfilePicture as its callback, and that callback
					// reads the ImageFile set on the line above.
					await Navigation.PushModalAsync (new CropView (ImageFile, RefreshProfilePicture));
				} catch(Exception e) {
					Console.WriteLine (e.Message);
				}
			} else {
				await DisplayAlert("No camera available", "", "OK");
			}
		}

		async void choosePicture() {
			await SetupMediaPicker ();

			if (Plugin.Media.CrossMedia.Current.IsPickPhotoSupported) {
				try {
					var file = await _mediaPicker.PickPhotoAsync (new Plugin.Media.Abstractions.PickMediaOptions {
						CompressionQuality = Constants.ImageCompression,
						PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium
					});
					ImageFile = file.Path;
					await Navigation.PushModalAsync (new CropView (ImageFile, RefreshProfilePicture));
				} catch(Exception e) {
					Console.WriteLine (e.Message);
				}
			} else {
				await DisplayAlert("Photo library not available", "", "OK");
			}
		}
	}
}
