/*
 * Builds a master-detail shell whose detail is a tabbed page: the first tab depends on
 * App.isLoggedIn, followed by Posts and NewPost. Choosing the third tab opens a modal post page
 * instead, and menu picks open a modal page of the item's target type.
 */
using System;
using Xamarin.Forms;

namespace QuavoRia
{
	public partial class LoggedInTabPage : MasterDetailPage
	{
		TabbedPage tp;
		public LoggedInTabPage()
		{
			InitializeComponent();

			masterPage.ListView.ItemSelected += OnItemSelected;

			tp = new TabbedPage

			{
				Title = "QuavoRia"
			};

			if (App.isLoggedIn)
			{
				tp.Children.Add(new ProductPage(null));
			}
			else
			{
				tp.Children.Add(new HomePage());
			}
			tp.Children.Add(new Posts());

			tp.Children.Add(new NewPost());

			tp.CurrentPageChanged += async (sender, e) =>
			{
				var i = tp.Children.IndexOf(tp.CurrentPage);

				if (i == 2)
				{
					await Navigation.PushModalAsync(new NavigationPage(new NewPostModalPage()));

					// Resetting to the Posts tab means the NewPost tab never stays selected, so
					// choosing it again raises CurrentPageChanged again.
					tp.CurrentPage = tp.Children[1];
				}

			};

			Detail = new NavigationPage(tp);
		}

		private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			var item = e.SelectedItem as MasterPageItem;

			if (item != null)
			{
				Application.Current.MainPage.Navigation.PushModalAsync(new NavigationPage((Page)Activator.CreateInstance(item.TargetType)));
				// Clearing the selection lets the same menu item fire ItemSelected again.
				masterPage.ListView.SelectedItem = null;
				IsPresented = false;
			}
		}
	}
}
