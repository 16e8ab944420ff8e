/*
 * Builds the Stories tab: a list bound to an observable collection of post dictionaries. The list
 * is synced from the server's posts path each time the page appears and whenever a
 * NewPostModalPage sends ShowPosts. Each sync passes the stored timestamp and stores the one it
 * gives back. CreateList is shared with ProductPage.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace QuavoRia
{
	/// <summary>
	/// The public posts (stories), newest first.
	/// </summary>
	public class Posts : ContentPage
	{
		readonly ObservableCollection<Dictionary<string, string>> posts = new ObservableCollection<Dictionary<string, string>>();

		public Posts()
		{
			Title = "Stories";
			Icon = "posts";
			Content = CreateList(posts);

			MessagingCenter.Subscribe<NewPostModalPage>(this, "ShowPosts", (sender) =>
			{
				SyncPosts();
			});
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			SyncPosts();
		}

		async void SyncPosts()
		{
			Settings.PostModifiedTimestamp = await WebService.SyncPosts(posts, "posts", Settings.PostModifiedTimestamp);
		}

		/// <summary>
		/// A list of posts, each with its text and picture.
		/// </summary>
		public static ListView CreateList(IList<Dictionary<string, string>> posts)
		{
			return new ListView
			{
				HasUnevenRows = true,
				ItemsSource = posts,
				ItemTemplate = new DataTemplate(() =>
				{
					var cell = new ImageCell();
					// The indexer paths read the dictionary's text and image keys.
					cell.SetBinding(TextCell.TextProperty, "[text]");
					cell.SetBinding(ImageCell.ImageSourceProperty, "[image]");
					return cell;
				})
			};
		}
	}
}
