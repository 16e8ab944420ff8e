/*
 * Lays products out in a two-column grid of tappable tiles, each holding the product's image from
 * the server's image path and its name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace QuavoRia
{
	/// <summary>
	/// Tiles of products, two a row; a tap runs Command with the tile's product.
	/// </summary>
	public class GridView : Grid
	{
		public ICommand Command { get; set; }

		public Task BuildTiles(IEnumerable<Product> products)
		{
			Children.Clear();
			var i = 0;

			foreach (var product in products)
			{
				var tile = new StackLayout
				{
					Children =
					{
						new Image { Source = $"{Constants.WebServiceUrl}/image/{product.image}", HeightRequest = 120 },
						new Label { Text = product.name, HorizontalOptions = LayoutOptions.Center }
					}
				};
				tile.GestureRecognizers.Add(new TapGestureRecognizer { Command = Command, CommandParameter = product });
				// Tile i goes to column i % 2 and row i / 2, so the fifth tile (i 4) lands in
				// column 0, row 2; Command is copied into each tile here, so it must be set before
				// building.
				Children.Add(tile, i % 2, i / 2);
				i++;
			}

			return Task.CompletedTask;
		}
	}
}
