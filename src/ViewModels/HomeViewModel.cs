/*
 * Turns a server page into bindable values, making the image name a full server image URL.
 */
namespace QuavoRia.ViewModels
{
	public class HomeViewModel
	{
		public HomeViewModel(QuaritraPage page)
		{
			Title = page.title;
			Text = page.text;
			Image = $"{Constants.WebServiceUrl}/image/{page.image}";
		}

		public string Title { get; }
		public string Text { get; }
		public string Image { get; }
	}
}
