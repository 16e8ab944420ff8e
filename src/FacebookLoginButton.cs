using Xamarin.Forms;

namespace QuavoRia
{
	/// <summary>
	/// Opens FacebookLoginPage, whose platform renderer signs in with Facebook and answers through
	/// App.OnFacebookAuthSuccess or App.OnFacebookAuthFailed.
	/// </summary>
	public class FacebookLoginButton : Button
	{
		public FacebookLoginButton()
		{
			Text = "Login with Facebook";
			Clicked += (sender, e) => Navigation.PushModalAsync(new FacebookLoginPage());
		}
	}
}
