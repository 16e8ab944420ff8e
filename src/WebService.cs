using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace QuavoRia
{
	/// <summary>
	/// The app's calls to its web server. Calls that need a session send the stored lease.
	/// </summary>
	public static class WebService
	{
		static readonly HttpClient client = new HttpClient();

		static async Task<T> Get<T>(string path)
		{
			return JsonConvert.DeserializeObject<T>(await client.GetStringAsync($"{Constants.WebServiceUrl}/{path}"));
		}

		public static Task<Collection<QuaritraPage>> GetPages()
		{
			return Get<Collection<QuaritraPage>>("pages");
		}

		public static Task<ObservableCollection<Product>> GetUserProducts()
		{
			return Get<ObservableCollection<Product>>($"products/{Settings.Lease}");
		}

		public static Task<User> GetUserData()
		{
			return Get<User>($"user/{Settings.Lease}");
		}

		/// <summary>
		/// Gives the session's lease, or null when the server refuses the username and password.
		/// </summary>
		public static async Task<string> Login(string username, string password)
		{
			var form = new Dictionary<string, string> { { "username", username }, { "password", password } };
			var response = await client.PostAsync($"{Constants.WebServiceUrl}/login", new FormUrlEncodedContent(form));
			return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : null;
		}

		public static async Task<bool> PatchUserData(User user)
		{
			var request = new HttpRequestMessage(new HttpMethod("PATCH"), $"{Constants.WebServiceUrl}/user/{Settings.Lease}")
			{
				Content = new StringContent(JsonConvert.SerializeObject(user), Encoding.UTF8, "application/json")
			};
			return (await client.SendAsync(request)).IsSuccessStatusCode;
		}

		/// <summary>
		/// Gives the server's JSON of the new post, or an empty string when it refuses the post.
		/// </summary>
		public static async Task<string> SharePost(Dictionary<string, string> post)
		{
			var response = await client.PostAsync($"{Constants.WebServiceUrl}/post/{Settings.Lease}", new FormUrlEncodedContent(post));
			return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : string.Empty;
		}

		/// <summary>
		/// Adds the posts that changed since the timestamp to the top of the list, newest first,
		/// and gives the newest timestamp.
		/// </summary>
		public static async Task<string> SyncPosts(IList<Dictionary<string, string>> posts, string path, string timestamp)
		{
			foreach (var post in await Get<List<Dictionary<string, string>>>($"{path}/{timestamp}"))
			{
				timestamp = post["modified"];
				if (posts.Any(p => p["id"] == post["id"]))
					continue;
				post["image"] = $"{Constants.WebServiceUrl}/image/{post["image"]}";
				posts.Insert(0, post);
			}
			return timestamp;
		}
	}
}
