using QuavoRia;
using QuavoRia.Controls;
using QuavoRia.ViewModels;
using Xamarin.Forms;
using SkiaSharp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the app through stubs/Phone, as the start command does, against the server stand-in.
public class AppTests
{
	static readonly Phone phone;

	static AppTests()
	{
		Environment.SetEnvironmentVariable("PLUGIN_SETTINGS_FILE", Path.GetTempFileName());
		Server.Start("http://127.0.0.1:5091");
		Constants.WebServiceUrl = "http://127.0.0.1:5091";
		phone = new Phone();
		var pictures = Directory.CreateTempSubdirectory().FullName;
		using var bitmap = new SKBitmap(800, 600);
		bitmap.Erase(SKColors.Orange);
		File.WriteAllBytes(Path.Combine(pictures, "ride.jpg"), SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Jpeg, 90).ToArray());
		Environment.SetEnvironmentVariable("PLUGIN_MEDIA_FOLDER", pictures);
	}

	static void Start(string user = null, string password = null, string product = "")
	{
		// Logs in before the app starts, so a signed-in test begins with a valid lease. .Result
		// blocks the test thread, which is not the phone's UI thread.
		var lease = user == null ? null : WebService.Login(user, password).Result;
		phone.Invoke(() =>
		{
			File.Delete(Environment.GetEnvironmentVariable("PLUGIN_SETTINGS_FILE"));
			Settings.IsLoggedIn = lease != null;
			Settings.Lease = lease ?? string.Empty;
			Settings.SelectedProductSerial = product;
			phone.Alerts.Clear();
			// A null product list is the state that the test for a user without products waits on
			// to see the list reload.
			App.MyProducts = null;
		});
		phone.Start();
	}

	static void Tab(int index) => phone.Invoke(() =>
	{
		// When signed in, the main page is a MasterDetailPage whose detail navigation page has the
		// tab page as its root. A guest's main page is the tab page itself.
		var tabs = phone.App.MainPage is MasterDetailPage master ? (TabbedPage)((NavigationPage)master.Detail).RootPage : (TabbedPage)phone.App.MainPage;
		tabs.CurrentPage = tabs.Children[index];
	});

	static void Type(string placeholder, string text) => phone.Invoke(() => phone.Top.Descendants().OfType<Entry>().First(entry => entry.Placeholder == placeholder).Text = text);

	static void TakePicture(string choice)
	{
		// The choice is queued before the tap, so it is already waiting as the next answer when
		// the picture prompt comes up.
		phone.Answers.Enqueue(choice);
		// Last picks the deepest matching view in the descendant order, and TapView needs a tap
		// recognizer on it.
		TapView(view => view is Image);
		See("== CropView");
		Tap("Crop");
	}

	/// <summary>
	/// The index counts the switches in descendant order. The post tests use 0 for the switch that
	/// enables 1, 1 for Facebook sharing and 2 for the location.
	/// </summary>
	static void Toggle(int index, bool on) => phone.Invoke(() => phone.Top.Descendants().OfType<Switch>().ElementAt(index).IsToggled = on);

	static void Alerted(string title) => phone.WaitFor(() => phone.Alerts.Contains(title));

	static void Menu(string title) => phone.Invoke(() =>
	{
		var list = ((MasterPage)((MasterDetailPage)phone.App.MainPage).Master).ListView;
		list.SelectedItem = ((IEnumerable<MasterPageItem>)list.ItemsSource).First(item => item.Title == title);
	});

	/// <summary>
	/// The top page is prepended so that its own toolbar items count. Last prefers an item of a
	/// nested page over one with the same text higher up.
	/// </summary>
	static void Toolbar(string text) => phone.Invoke(() =>
		phone.Top.Descendants().Prepend(phone.Top).OfType<Page>().SelectMany(page => page.ToolbarItems).Last(item => item.Text == text).Command.Execute(null));

	static void TapView(Func<View, bool> match) => phone.Invoke(() =>
	{
		// The cast throws if the first recognizer of the matched view is not a tap recognizer.
		var view = phone.Top.Descendants().OfType<View>().Last(v => v.GestureRecognizers.Count > 0 && match(v));
		((TapGestureRecognizer)view.GestureRecognizers[0]).SendTapped(view);
	});

	/// <summary>
	/// Screen may be null before anything has been drawn; comparing with true keeps the wait going
	/// instead of throwing.
	/// </summary>
	static void See(string text) => phone.WaitFor(() => phone.Screen?.Contains(text) == true);

	static void Tap(string text) => phone.Invoke(() => ((IButtonController)phone.Top.Descendants().OfType<Button>().First(button => button.Text == text)).SendClicked());

	[Fact]
	public void SpacingConverterGivesOneStarColumnForEachPage()
	{
		var pages = new[] { new QuaritraPage(), new QuaritraPage(), new QuaritraPage() }.Select(page => new HomeViewModel(page)).ToList();
		// Three view models give three columns, each one star wide, so the columns split the width
		// evenly.
		var columns = (ColumnDefinitionCollection)new SpacingConverter().Convert(pages, null, null, null);
		Assert.Equal(3, columns.Count);
		Assert.All(columns, column => Assert.Equal(new GridLength(1, GridUnitType.Star), column.Width));
	}

	[Fact]
	public void GuestStartShowsTheServersPagesAndASwipeMovesTheDot()
	{
		Start();
		See("Post pictures of your rides");
		phone.Invoke(() =>
		{
			Assert.Equal(new[] { "Home", "Stories", "Login" }, ((QuavoRiaPage)phone.App.MainPage).Children.Select(tab => tab.Title));
			var carousel = phone.Top.Descendants().OfType<CarouselLayout>().Single();
			var dots = phone.Top.Descendants().OfType<PagerIndicatorDots>().Single();
			var pages = (List<HomeViewModel>)carousel.ItemsSource;
			Assert.Equal(new[] { "Welcome", "Register", "Share" }, pages.Select(page => page.Title));
			Assert.Same(pages[0], dots.SelectedItem);

			((IScrollViewController)carousel).SetScrolledPosition(carousel.Width * 2, 0);
			Assert.Same(pages[2], dots.SelectedItem);
			Assert.Equal(new[] { 0.3, 0.3, 1 }, dots.Children.Select(dot => dot.Opacity));

			((SwitcherPageViewModel)carousel.BindingContext).CurrentPage = pages[1];
			Assert.Equal(carousel.Width, carousel.ScrollX);
		});
	}

	[Fact]
	public void StoriesListsThePublicPostsNewestFirst()
	{
		Start();
		Tab(1);
		See("First ride to work");
		// The later post appears higher on the page. Only posts with access "1" come from /posts,
		// so a post missing here is not public.
		Assert.True(phone.Screen.IndexOf("Muddy trail") < phone.Screen.IndexOf("First ride to work"));
		Assert.DoesNotContain("New lights fitted", phone.Screen);
	}

	[Fact]
	public void LoginStoresTheSessionAndShowsTheSignedInLayout()
	{
		Start();
		Tab(2);
		Type("Username", "anna");
		Type("Password", "bikes4ever");
		Tap("Login");
		See("City bike");
		Assert.IsType<LoggedInTabPage>(phone.App.MainPage);
		Assert.True(phone.Invoke(() => Settings.IsLoggedIn && App.isLoggedIn));
		Assert.Equal("anna", phone.Invoke(() => Settings.Username));
		// The product list is loaded after login, and the user has two products.
		Assert.Equal(2, App.MyProducts.Count);
	}

	[Fact]
	public void LoginWithAWrongPasswordOrAnEmptyFieldGivesAnAlertAndNoSession()
	{
		Start();
		Tab(2);
		Type("Username", "anna");
		// The password field is still empty, so the app complains before it calls the server.
		Tap("Login");
		Alerted("Please enter your username and password");
		Type("Password", "wrong");
		Tap("Login");
		// The server answers Unauthorized for these credentials, and Settings.IsLoggedIn stays
		// false.
		Alerted("Wrong username or password");
		Assert.False(phone.Invoke(() => Settings.IsLoggedIn));
		Assert.IsType<QuavoRiaPage>(phone.App.MainPage);
	}

	[Fact]
	public void SignedInStartShowsTheSelectedProductAndItsPosts()
	{
		Start("anna", "bikes4ever", "QR-1002");
		See("Muddy trail");
		// The screen text marks the current tab in brackets. The selected product's page shows
		// only that product's posts.
		Assert.Contains("tabs: [Product] | Stories | New post\n== ProductPage: Product", phone.Screen);
		Assert.Contains("Mountain bike", phone.Screen);
		Assert.DoesNotContain("First ride to work", phone.Screen);
	}

	[Fact]
	public void MenuOpensMyProductsWhereATapSelectsAProduct()
	{
		Start("anna", "bikes4ever");
		See("New lights fitted");
		// No product was passed to Start, so the app picks the first one.
		Assert.Equal("QR-1001", phone.Invoke(() => Settings.SelectedProductSerial));
		Menu("My products");
		See("== MyProductsPage");
		TapView(view => view.Descendants().OfType<Label>().Any(label => label.Text == "Mountain bike"));
		See("Muddy trail");
		Assert.Equal("QR-1002", phone.Invoke(() => Settings.SelectedProductSerial));
		Toolbar("Close");
		phone.WaitFor(() => phone.Top is LoggedInTabPage);
	}

	[Fact]
	public void ProfileUploadsACroppedResizedPictureAndLogoutEndsTheSession()
	{
		Start("ben", "nobike");
		Menu("My profile");
		See("ben@example.com");
		Assert.Contains("picture nopicture.png", phone.Screen);
		Assert.Contains($"Version: {typeof(App).Assembly.GetName().Version}", phone.Screen);
		TakePicture("Choose picture");
		Alerted("Your profile is updated");

		Toolbar("Close");
		Menu("My profile");
		// After the upload, the picture line shows a thumbnail URL instead of nopicture.png. The
		// URL is read from the screen and downloaded directly.
		See("/imageThumb/");
		var thumb = phone.Screen.Split(' ', '\n').First(word => word.Contains("/imageThumb/"));
		using (var picture = SKBitmap.Decode(new HttpClient().GetByteArrayAsync(thumb).Result))
			Assert.Equal((640, 640), (picture.Width, picture.Height));
		phone.Invoke(() => phone.Alerts.Clear());
		TakePicture("Take picture");
		Alerted("Your profile is updated");

		// The queued false answers the logout confirmation with no, so the session stays. The
		// second tap has no queued answer, and the test expects the logout to go through.
		phone.Answers.Enqueue(false);
		Tap("Logout");
		Alerted("Are you sure you want to logout?");
		Assert.True(phone.Invoke(() => Settings.IsLoggedIn));
		Tap("Logout");
		See("Post pictures of your rides");
		Assert.IsType<QuavoRiaPage>(phone.Top);
		Assert.False(phone.Invoke(() => Settings.IsLoggedIn || App.isLoggedIn));
	}

	[Fact]
	public void FacebookSignInStoresTheTokenAndHidesTheButton()
	{
		Start("ben", "nobike");
		Menu("My profile");
		Tap("Login with Facebook");
		Alerted("You have now been authenticated with Facebook");
		Assert.StartsWith("fb-", phone.Invoke(() => Settings.FacebookToken));
		Toolbar("Close");
		Menu("My profile");
		See("ben@example.com");
		Assert.DoesNotContain("Login with Facebook", phone.Screen);
	}

	[Fact]
	public void RefusedFacebookSignInGivesAnAlertAndNoToken()
	{
		Start("ben", "nobike");
		Menu("My profile");
		// The flag lives on the shared phone, so it is cleared again right after the attempt to
		// keep it out of later tests.
		phone.RefuseFacebookSignIn = true;
		Tap("Login with Facebook");
		Alerted("An error occurred authenticating with Facebook");
		phone.RefuseFacebookSignIn = false;
		Assert.Empty(phone.Invoke(() => Settings.FacebookToken));
	}

	[Fact]
	public void NewPostIsKeptListedInStoriesAndSharedOnFacebook()
	{
		Start("anna", "bikes4ever");
		See("City bike");
		phone.Invoke(() => Settings.FacebookToken = "fb-token");
		Environment.SetEnvironmentVariable("PLUGIN_GEOLOCATOR_POSITION", "59.5 10.25");
		Tab(2);
		See("== NewPostModalPage");
		TakePicture("Take picture");
		See("\n  picture\n");
		phone.Invoke(() => phone.Top.Descendants().OfType<BorderEditor>().Single().Text = "Sunset ride");
		Toggle(1, true);
		Toggle(2, true);
		Toolbar("Share");
		Alerted("Post success");
		See("- Sunset ride");
		Assert.Contains("tabs: Product | [Stories] | New post", phone.Screen);
		var share = phone.FacebookShares.Last();
		// The shared message is the post text with the tag appended, and the shared picture is the
		// cropped 640 square.
		Assert.Equal("Sunset ride #welovebwf", share["message"]);
		using (var picture = SKBitmap.Decode(new HttpClient().GetByteArrayAsync(share["source"]).Result))
			Assert.Equal((640, 640), (picture.Width, picture.Height));
		// /posts/0 lists every public post with a modified stamp above zero, so the new public
		// post must be in it.
		Assert.Contains("\"text\":\"Sunset ride\",\"image\"", new HttpClient().GetStringAsync($"{Constants.WebServiceUrl}/posts/0").Result);
	}

	[Fact]
	public void NewPostRefusalsGiveTheirAlertsAndUploadNothing()
	{
		Start("anna", "bikes4ever");
		See("City bike");
		Environment.SetEnvironmentVariable("PLUGIN_GEOLOCATOR_POSITION", null);
		Tab(2);
		See("== NewPostModalPage");
		Toolbar("Share");
		Alerted("You need to add a picture before you can share your post");
		TakePicture("Choose picture");
		See("\n  picture\n");
		Toolbar("Share");
		Alerted("You need to add some text before you can share your post");
		phone.Invoke(() => phone.Top.Descendants().OfType<BorderEditor>().Single().Text = "Rainy ride");
		Toggle(1, true);
		// Declines the prompt offered with the Facebook alert. Afterwards the app turns the
		// Facebook switch back off, and the test waits for that.
		phone.Answers.Enqueue(false);
		Toolbar("Share");
		Alerted("You have not authenticated with Facebook.");
		phone.WaitFor(() => !phone.Top.Descendants().OfType<Switch>().ElementAt(1).IsToggled);
		Toggle(2, true);
		Toolbar("Share");
		Alerted("Unable to get location. Disable 'Include location'");
		Toggle(2, false);
		// The server answers BadRequest for a product the user does not own, which gives the post
		// error.
		phone.Invoke(() => Settings.SelectedProductSerial = "QR-9999");
		Toolbar("Share");
		Alerted("Post error");
		Toggle(0, false);
		// Turning switch 0 off disables the Facebook switch. The refused posts leave the modal
		// page open and nothing uploaded.
		Assert.False(phone.Invoke(() => phone.Top.Descendants().OfType<Switch>().ElementAt(1).IsEnabled));
		Assert.Contains("== NewPostModalPage", phone.Screen);
		Assert.DoesNotContain("Rainy ride", new HttpClient().GetStringAsync($"{Constants.WebServiceUrl}/posts/0").Result);

		Start("ben", "nobike");
		phone.WaitFor(() => App.MyProducts != null);
		Tab(2);
		// This user owns no products, so the new post tab gives this alert and returns to the tab
		// page.
		Alerted("You don't have any products and can't make new posts");
		phone.WaitFor(() => phone.Top is LoggedInTabPage);
	}
}
