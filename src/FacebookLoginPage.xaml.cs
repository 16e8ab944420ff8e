using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRia
{
    /// <summary>
    /// A page with no content and a constructor that does nothing.
    /// </summary>
    public class FacebookLoginPage : ContentPage
    {
        public FacebookLoginPage()
        {
        }
    }
}
