using Xamarin.Forms;

namespace QuavoRia
{
	/// <summary>
	/// The tab that works as a button: LoggedInTabPage opens NewPostModalPage when it is selected.
	/// </summary>
	public class NewPost : ContentPage
	{
		public NewPost()
		{
			Title = "New post";
			Icon = "newpost";
		}
	}
}
