using QuavoRia;
using QuavoRia.Controls;
using QuavoRia.ViewModels;
using Xamarin.Forms;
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
	}

	static void Start(bool signedIn = false)
	{
		File.Delete(Environment.GetEnvironmentVariable("PLUGIN_SETTINGS_FILE"));
		if (signedIn)
		{
			Settings.IsLoggedIn = true;
			Settings.Lease = WebService.Login("anna", "bikes4ever").Result;
		}
		phone.Alerts.Clear();
		phone.Start();
	}

	static void See(string text) => phone.WaitFor(() => phone.Screen?.Contains(text) == true);

	static T Find<T>(Func<T, bool> match) where T : Element => phone.Invoke(() => phone.Top.Descendants().OfType<T>().First(match));

	static void Tap(string text) => phone.Invoke(() => ((IButtonController)phone.Top.Descendants().OfType<Button>().First(button => button.Text == text)).SendClicked());

	[Fact]
	public void SpacingConverterGivesOneStarColumnForEachPage()
	{
		var pages = new[] { new QuaritraPage(), new QuaritraPage(), new QuaritraPage() }.Select(page => new HomeViewModel(page)).ToList();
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
}
