// Stand-in for the phone with the app's platform head: the Forms platform services, headless on one UI
// thread. As a phone's platform and renderers do, it sends Appearing and Disappearing, enables the pages
// it shows, scrolls scroll views, answers alerts and action sheets (Answers, else the accept button or the
// first choice), stands in for the Facebook SDK's sign-in and share, and prints each screen as text.
using System.Collections.Concurrent;
using System.Reflection;
using QuavoRia;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

public class Phone : SynchronizationContext, IPlatformServices, ISystemResourcesProvider, IVersionInformation, IFacebookShare, IIsolatedStorageFile
{
	readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
	readonly Thread uiThread;

	/// <summary>What the person answers, in turn: a bool for an alert, a string for an action sheet.</summary>
	public readonly Queue<object> Answers = new Queue<object>();
	public readonly List<string> Alerts = new List<string>();
	public readonly List<Dictionary<string, string>> FacebookShares = new List<Dictionary<string, string>>();
	public bool RefuseFacebookSignIn;
	public App App { get; private set; }
	public string Screen { get; private set; }

	public static void Main()
	{
		Constants.WebServiceUrl = Environment.GetEnvironmentVariable("QUAVORIA_SERVER") ?? "http://127.0.0.1:5080";
		new Phone().Start();
		Thread.Sleep(Timeout.Infinite);
	}

	public Phone()
	{
		uiThread = new Thread(() =>
		{
			SetSynchronizationContext(this);
			foreach (var action in queue.GetConsumingEnumerable())
				Run(action);
		}) { IsBackground = true };
		uiThread.Start();
		Invoke(() =>
		{
			Device.PlatformServices = this;
			Device.SetIdiom(TargetIdiom.Phone);
			Device.Info = new ScreenInfo();
			DependencyService.RegisterSingleton<ISystemResourcesProvider>(this);
			DependencyService.RegisterSingleton<IVersionInformation>(this);
			DependencyService.RegisterSingleton<IFacebookShare>(this);
		});
	}

	/// <summary>The platform's start of the app, as in a new process: the pages of earlier starts hear no more messages.</summary>
	public void Start() => Invoke(() =>
	{
		typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
		MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
		{
			// Unlike a phone, which waits for a tap, this answers at once: with the next queued
			// bool, or else with accept; an alert with no accept button is always cancelled.
			var accept = alert.Accept != null && (Answers.Count == 0 || (bool)Answers.Dequeue());
			Alerts.Add(alert.Title);
			Console.WriteLine($"[alert: {alert.Title} {alert.Message}] {(accept ? alert.Accept : alert.Cancel)}");
			Post(state => alert.SetResult(accept), null);
		});
		MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) =>
		{
			// An action sheet takes the next queued string, or else its first button, where a
			// phone waits for a tap.
			var choice = Answers.Count > 0 ? (string)Answers.Dequeue() : sheet.Buttons.First();
			Console.WriteLine($"[action sheet: {sheet.Title}] {choice}");
			Post(state => sheet.SetResult(choice), null);
		});
		App = new App();
		App.PropertyChanging += (sender, e) =>
		{
			if (e.PropertyName == nameof(App.MainPage) && App.MainPage != null)
				Send(App.MainPage, false);
		};
		App.PropertyChanged += (sender, e) =>
		{
			if (e.PropertyName == nameof(App.MainPage))
			{
				// A new main page closes the modal pages, as a phone's platform does.
				Show(App.MainPage);
				while (App.NavigationProxy.ModalStack.Count > 0)
					App.NavigationProxy.PopModalAsync(false);
				Send(App.MainPage, true);
			}
		};
		App.ModalPushing += (sender, e) => Send(Top, false);
		App.ModalPushed += (sender, e) =>
		{
			Show(e.Modal);
			Send(e.Modal, true);
			if (e.Modal is FacebookLoginPage)
				Post(state => FacebookSignIn(), null);
		};
		App.ModalPopping += (sender, e) => Send(e.Modal, false);
		App.ModalPopped += (sender, e) => Send(Top, true);
		App.SendStart();
	});

	public Page Top => App.MainPage.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;

	/// <summary>Runs the action on the UI thread and waits for it.</summary>
	public T Invoke<T>(Func<T> action)
	{
		var done = new TaskCompletionSource<T>();
		queue.Add(() =>
		{
			try { done.SetResult(action()); }
			catch (Exception e) { done.SetException(e); }
		});
		return done.Task.GetAwaiter().GetResult();
	}

	public void Invoke(Action action) => Invoke(() => { action(); return true; });

	/// <summary>Waits until the condition holds on the UI thread, ten seconds at the most.</summary>
	public void WaitFor(Func<bool> condition)
	{
		for (var end = DateTime.Now.AddSeconds(10); !Invoke(condition); Thread.Sleep(20))
			if (DateTime.Now > end)
				throw new TimeoutException($"Not seen on the screen:\n{Screen}");
	}

	public override void Post(SendOrPostCallback callback, object state) => queue.Add(() => callback(state));

	void Run(Action action)
	{
		try
		{
			action();
			if (queue.Count == 0 && App?.MainPage != null && Render(Top) is string shown && shown != Screen)
				Console.WriteLine(Screen = shown);
		}
		catch (Exception e)
		{
			Console.WriteLine($"[crash] {e}");
		}
	}

	/// <summary>Gives the page and all that it holds, then and later, their renderers, on a 360 by 640 screen.</summary>
	void Show(Page page)
	{
		Attach(page);
		foreach (var element in page.Descendants())
			Attach(element);
		page.DescendantAdded += (sender, e) => Attach(e.Element);
		page.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
	}

	void Attach(Element element)
	{
		if (element is VisualElement visual)
			visual.IsPlatformEnabled = true;
		if (element is ScrollView scroll)
			scroll.ScrollToRequested += (sender, e) =>
			{
				((IScrollViewController)scroll).SetScrolledPosition(e.ScrollX, e.ScrollY);
				((IScrollViewController)scroll).SendScrollFinished();
			};
		if (element is TabbedPage tabs)
		{
			tabs.PropertyChanging += (sender, e) =>
			{
				if (e.PropertyName == nameof(tabs.CurrentPage) && tabs.CurrentPage != null)
					Send(tabs.CurrentPage, false);
			};
			tabs.CurrentPageChanged += (sender, e) => Send(tabs.CurrentPage, true);
		}
		if (element is NavigationPage navigation)
		{
			navigation.Pushed += (sender, e) =>
			{
				Send(navigation.Navigation.NavigationStack.Reverse().Skip(1).First(), false);
				Send(e.Page, true);
			};
			navigation.Popped += (sender, e) =>
			{
				Send(e.Page, false);
				Send(navigation.CurrentPage, true);
			};
		}
	}

	static void Send(Page page, bool appearing)
	{
		if (appearing)
			page.SendAppearing();
		else
			page.SendDisappearing();
		if (page is MasterDetailPage master)
			Send(master.Detail, appearing);
	}

	static string Render(Page page)
	{
		switch (page)
		{
			case NavigationPage navigation:
				return Render(navigation.CurrentPage);
			case MasterDetailPage master:
				return (master.IsPresented ? Render(master.Master) : string.Empty) + Render(master.Detail);
			case TabbedPage tabs:
				return $"tabs: {string.Join(" | ", tabs.Children.Select(tab => tab == tabs.CurrentPage ? $"[{tab.Title}]" : tab.Title))}\n{Render(tabs.CurrentPage)}";
			default:
				var texts = page.Descendants().Where(element => element is VisualElement visual && visual.IsVisible).Select(Text).Where(text => text != null);
				var toolbar = page.ToolbarItems.Count > 0 ? $"  toolbar: {string.Join(" | ", page.ToolbarItems.Select(item => item.Text))}\n" : string.Empty;
				return $"== {page.GetType().Name}: {page.Title}\n{toolbar}{string.Concat(texts.Select(text => $"  {text}\n"))}";
		}
	}

	static string Text(Element element) => element switch
	{
		Label label => label.Text,
		Button button => $"[{button.Text}]",
		Entry entry => $"{entry.Placeholder}: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}",
		Editor editor => $"text: {editor.Text}",
		Switch toggle => toggle.IsToggled ? "(on)" : "(off)",
		Image image => image.Source is UriImageSource uri ? $"picture {uri.Uri}" : image.Source is FileImageSource file ? $"picture {file.File}" : image.Source != null ? "picture" : null,
		ListView list => string.Join("\n  ", ((ITemplatedItemsView<Cell>)list).TemplatedItems.Select(cell =>
			cell is ImageCell picture && picture.ImageSource is UriImageSource uri ? $"- {picture.Text} ({uri.Uri})" : $"- {(cell as TextCell)?.Text}")),
		_ => null
	};

	void FacebookSignIn()
	{
		// This closes the sign-in page and answers at once, with success and a random token unless
		// RefuseFacebookSignIn is set, where the Facebook SDK would ask the person.
		App.MainPage.Navigation.PopModalAsync();
		if (RefuseFacebookSignIn)
			App.OnFacebookAuthFailed();
		else
			App.OnFacebookAuthSuccess($"fb-{Guid.NewGuid():N}");
	}

	public void Share(Dictionary<string, string> post)
	{
		// The post is only recorded and printed; nothing reaches Facebook.
		FacebookShares.Add(post);
		Console.WriteLine($"[facebook share: {post["message"]} {post["source"]}]");
	}

	public string GetVersionInformation() => typeof(App).Assembly.GetName().Version.ToString();

	public IResourceDictionary GetSystemResources() => new ResourceDictionary();

	public bool IsInvokeRequired => Thread.CurrentThread != uiThread;
	public OSAppTheme RequestedTheme => OSAppTheme.Light;
	public string RuntimePlatform => Device.Android;
	public void BeginInvokeOnMainThread(Action action) => queue.Add(action);
	public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
	/// <summary>
	/// Every named font size is 14 here, where Android gives each NamedSize its own size.
	/// </summary>
	public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
	public Color GetNamedColor(string name) => Color.Default;
	/// <summary>
	/// Every view measures 40 by 20 whatever its content, where a renderer measures the native
	/// control.
	/// </summary>
	public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(40, 20));
	/// <summary>
	/// These throw, where a phone's platform gives a ticker, a hash or a download stream.
	/// </summary>
	public Ticker CreateTicker() => throw new NotSupportedException();
	public string GetHash(string input) => throw new NotSupportedException();
	public string GetMD5Hash(string input) => throw new NotSupportedException();
	public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
	public IIsolatedStorageFile GetUserStoreForApplication() => this;
	public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Stored(path)));
	public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Stored(path)));
	public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Stored(path)));
	public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult<DateTimeOffset>(File.GetLastWriteTimeUtc(Stored(path)));
	public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Stored(path), mode, access));
	public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Stored(path), mode, access, share));
	/// <summary>
	/// Files are kept under phone-storage in the temp folder, not in the app's private storage.
	/// </summary>
	static string Stored(string path) => Path.Combine(Path.GetTempPath(), "phone-storage", path);
	/// <summary>
	/// Opening a link, starting a timer and quitting throw here, where a phone's platform carries
	/// them out.
	/// </summary>
	public void OpenUriAction(Uri uri) => throw new NotSupportedException();
	public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
	public void QuitApplication() => throw new NotSupportedException();

	class ScreenInfo : DeviceInfo
	{
		public override Size PixelScreenSize => new Size(1080, 1920);
		/// <summary>
		/// The screen is a fixed 360 by 640 at scale 3, whatever the host.
		/// </summary>
		public override Size ScaledScreenSize => new Size(360, 640);
		public override double ScalingFactor => 3;
	}
}
