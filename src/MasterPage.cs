/*
 * Builds the menu as a list of two MasterPageItem entries, each pairing a title with a page type;
 * ListView is public so that other code can react to a choice.
 */
using Xamarin.Forms;

namespace QuavoRia
{
	/// <summary>
	/// The menu of the signed-in layout.
	/// </summary>
	public class MasterPage : ContentPage
	{
		public ListView ListView { get; }

		public MasterPage()
		{
			Title = "Menu";

			ListView = new ListView
			{
				ItemsSource = new[]
				{
					new MasterPageItem { Title = "My products", TargetType = typeof(MyProductsPage) },
					new MasterPageItem { Title = "My profile", TargetType = typeof(MyProfilePage) }
				},
				ItemTemplate = new DataTemplate(() =>
				{
					var cell = new TextCell();
					cell.SetBinding(TextCell.TextProperty, "Title");
					return cell;
				})
			};

			Content = ListView;
		}
	}
}
