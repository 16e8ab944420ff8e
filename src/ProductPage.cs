using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace QuavoRia
{
	/// <summary>
	/// Shows a product and its posts. Given no product, it shows the selected one, else the first.
	/// </summary>
	public class ProductPage : ContentPage
	{
		readonly Product product;
		readonly ObservableCollection<Dictionary<string, string>> posts = new ObservableCollection<Dictionary<string, string>>();
		readonly Image image = new Image { HeightRequest = 200 };
		readonly Label name = new Label { HorizontalOptions = LayoutOptions.Center };
		string shownSerial;

		public ProductPage(Product product)
		{
			this.product = product;
			Title = "Product";
			Icon = "product";
			Content = new StackLayout { Children = { image, name, Posts.CreateList(posts) } };

			MessagingCenter.Subscribe<App>(this, "showProduct", (sender) =>
			{
				ShowProduct();
			});
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			ShowProduct();
		}

		async void ShowProduct()
		{
			var products = App.MyProducts;
			if (products == null || products.Count == 0)
				return;

			var shown = product ?? products.FirstOrDefault(p => p.serial == Settings.SelectedProductSerial) ?? products[0];
			Settings.SelectedProductSerial = shown.serial;

			// The posts' timestamp is shared by every product page, so another product starts
			// its sync from scratch.
			if (shownSerial != shown.serial)
			{
				shownSerial = shown.serial;
				name.Text = shown.name;
				image.Source = $"{Constants.WebServiceUrl}/image/{shown.image}";
				posts.Clear();
				Settings.ProductPostModifiedTimestamp = "0";
			}

			Settings.ProductPostModifiedTimestamp = await WebService.SyncPosts(posts, $"productPosts/{Settings.Lease}/{shown.serial}", Settings.ProductPostModifiedTimestamp);
		}
	}
}
