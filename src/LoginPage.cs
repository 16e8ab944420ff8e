/*
 * Builds the sign-in page. It checks that both fields are filled and asks WebService.Login for a
 * lease. On success, it stores the session, loads the user's products, replaces the main page with
 * LoggedInTabPage and sends ShowPages.
 */
using Xamarin.Forms;

namespace QuavoRia
{
	public class LoginPage : ContentPage
	{
		readonly Entry username = new Entry { Placeholder = "Username" };
		readonly Entry password = new Entry { Placeholder = "Password", IsPassword = true };

		public LoginPage()
		{
			Title = "Login";
			Icon = "login";

			var loginButton = new Button { Text = "Login" };
			loginButton.Clicked += async (sender, e) =>
			{
				if (string.IsNullOrEmpty(username.Text) || string.IsNullOrEmpty(password.Text))
				{
					await DisplayAlert("Please enter your username and password", string.Empty, "OK");
					return;
				}

				var lease = await WebService.Login(username.Text, password.Text);

				// Login gives null when the server refuses, and IsNullOrEmpty also catches an
				// empty body.
				if (string.IsNullOrEmpty(lease))
				{
					await DisplayAlert("Wrong username or password", string.Empty, "OK");
					return;
				}

				// As logout does, the layout change starts both post syncs from scratch.
				Settings.IsLoggedIn = true;
				Settings.Lease = lease;
				Settings.Username = username.Text;
				Settings.PostModifiedTimestamp = "0";
				Settings.ProductPostModifiedTimestamp = "0";
				App.isLoggedIn = true;

				// Products are loaded before the tab page is made, so pages that read
				// App.MyProducts find them filled.
				App.MyProducts = await App.GetUserProducts();
				Application.Current.MainPage = new LoggedInTabPage();

				MessagingCenter.Send(this, "ShowPages");
			};

			Content = new StackLayout { Padding = 20, Spacing = 10, Children = { username, password, loginButton } };
		}
	}
}
