using Xamarin.Forms;

namespace QuavoRia
{
	/// <summary>
	/// One page of the home carousel, bound to a HomeViewModel.
	/// </summary>
	public class HomeView : ContentView
	{
		public HomeView()
		{
			var image = new Image { Aspect = Aspect.AspectFill, HeightRequest = 300 };
			image.SetBinding(Image.SourceProperty, "Image");
			var title = new Label { FontAttributes = FontAttributes.Bold };
			title.SetBinding(Label.TextProperty, "Title");
			var text = new Label();
			text.SetBinding(Label.TextProperty, "Text");

			Content = new StackLayout { Children = { image, title, text } };
		}
	}
}
