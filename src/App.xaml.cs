/*
 * Starts the app by choosing the root page from the saved login flag, then loads data through
 * WebService and announces each load with a MessagingCenter message that pages listen for. The
 * static collections hold the loaded products and pages for other pages to read.
 */
using System;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using System.Net.Http.Headers;
using Acr.UserDialogs;

namespace QuavoRia
{
	public partial class App : Application
	{
		public static ObservableCollection<Product> MyProducts;
		public static Collection<QuaritraPage> MyPages;
		public static Boolean isLoggedIn = false;
		public static ContentPage authPage = null;

		public static Action<string> OnFacebookAuthSuccess;
		public static Action OnFacebookAuthFailed;

		public App()
		{
			InitializeComponent();
			// Starts empty so HomePage can test MyPages.Count before the fetch in OnStart
			// finishes.
			MyPages = new Collection<QuaritraPage>();
		}



        public static Action<string> PostSuccessFacebookAction { get; set; }


		protected override async void OnStart()
		{

			Console.WriteLine("OnStart");

			Settings.PostModifiedTimestamp = "0";
			Settings.ProductPostModifiedTimestamp = "0";

            isLoggedIn = Settings.IsLoggedIn;

            // The root page is set before any await, so pages it builds can subscribe before the
            // messages below are sent.
            if (!isLoggedIn)
                MainPage = new QuavoRiaPage();
            else
                MainPage = new LoggedInTabPage();


            if (isLoggedIn)
			{
				MyProducts = await GetUserProducts();
				MessagingCenter.Send<App>(this, "showProduct");
			}



			MyPages = await GetPages();
			MessagingCenter.Send<App>(this, "ShowPages");


		}

		protected override void OnSleep()
		{
		}

		public static async Task<ObservableCollection<Product>> GetUserProducts()
		{
			return await WebService.GetUserProducts();
		}

		public static async Task<Collection<QuaritraPage>> GetPages()
		{
			return await WebService.GetPages();
		}
	}
}
