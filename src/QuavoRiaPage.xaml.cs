/*
 * Builds the root tabbed page used when the user is not logged in, with Home, Stories and Login
 * tabs, each wrapped in its own NavigationPage so its page can push others.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;

namespace QuavoRia
{
	public partial class QuavoRiaPage : TabbedPage
    {
        public QuavoRiaPage()
        {
            InitializeComponent();
            //Add Navigationpage to activate navigation
			NavigationPage firstTab = new NavigationPage(new HomePage()) { Title = "Home", Icon = "home" };
            NavigationPage secondTab = new NavigationPage(new Posts()) { Title = "Stories", Icon = "posts" };
			NavigationPage thirdTab = new NavigationPage(new LoginPage()) { Title = "Login", Icon = "login" };

			Children.Add(firstTab);
			Children.Add(secondTab);
			Children.Add(thirdTab);
        }
	}
}
