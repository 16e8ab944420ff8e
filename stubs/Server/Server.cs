// Stand-in for the app's web server: the calls of src/WebService.cs, on the seed data in seed.json
// (users, products, home pages, posts, pictures). What the app sends (posts, pictures, profile
// changes) is kept in memory while the server runs.
using System.Text.Json.Nodes;

public static class Server
{
	public static void Main(string[] args) => Start(args.FirstOrDefault() ?? "http://127.0.0.1:5080").WaitForShutdown();

	public static WebApplication Start(string url)
	{
		var builder = WebApplication.CreateBuilder();
		builder.Logging.SetMinimumLevel(LogLevel.Warning);
		var app = builder.Build();
		var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
		JsonArray users = data["users"].AsArray(), products = data["products"].AsArray(), posts = data["posts"].AsArray();
		var images = data["images"].AsObject().ToDictionary(image => image.Key, image => Convert.FromBase64String((string)image.Value));
		var leases = new Dictionary<string, JsonNode>();
		var modified = posts.Max(post => long.Parse((string)post["modified"]));

		JsonNode UserOf(string lease) => leases.GetValueOrDefault(lease);
		bool Owns(JsonNode user, string serial) => user != null && products.Any(p => (string)p["serial"] == serial && (string)p["owner"] == (string)user["username"]);
		IResult Since(IEnumerable<JsonNode> selected, long since) =>
			Results.Json(selected.Where(post => long.Parse((string)post["modified"]) > since).OrderBy(post => long.Parse((string)post["modified"])));
		IResult Image(string name) => images.TryGetValue(name, out var bytes) ? Results.File(bytes, name.EndsWith(".png") ? "image/png" : "image/jpeg") : Results.NotFound();
		string AddImage(string base64)
		{
			var name = $"{Guid.NewGuid():N}.jpg";
			images[name] = Convert.FromBase64String(base64);
			return name;
		}

		app.MapGet("/pages", () => data["pages"]);
		app.MapPost("/login", async (HttpRequest request) =>
		{
			var form = await request.ReadFormAsync();
			var user = users.FirstOrDefault(u => (string)u["username"] == form["username"] && (string)u["password"] == form["password"]);
			if (user == null)
				return Results.Unauthorized();
			var lease = Guid.NewGuid().ToString("N");
			leases[lease] = user;
			return Results.Text(lease);
		});
		app.MapGet("/products/{lease}", (string lease) => UserOf(lease) is JsonNode user
			? Results.Json(products.Where(p => (string)p["owner"] == (string)user["username"])) : Results.Unauthorized());
		app.MapGet("/user/{lease}", (string lease) => UserOf(lease) is JsonNode user
			? Results.Json(new { name = (string)user["name"], email = (string)user["email"], aux = new { image = (string)user["image"] } }) : Results.Unauthorized());
		app.MapMethods("/user/{lease}", new[] { "PATCH" }, async (string lease, HttpRequest request) =>
		{
			var user = UserOf(lease);
			var patch = await JsonNode.ParseAsync(request.Body);
			if (user == null)
				return Results.Unauthorized();
			foreach (var key in new[] { "name", "email" })
				if (!string.IsNullOrEmpty((string)patch[key]))
					user[key] = (string)patch[key];
			if (!string.IsNullOrEmpty((string)patch["imageData"]))
				user["image"] = AddImage((string)patch["imageData"]);
			return Results.Ok();
		});
		app.MapGet("/posts/{since}", (long since) => Since(posts.Where(post => (string)post["access"] == "1"), since));
		app.MapGet("/productPosts/{lease}/{serial}/{since}", (string lease, string serial, long since) =>
			Owns(UserOf(lease), serial) ? Since(posts.Where(post => (string)post["product"] == serial), since) : Results.Unauthorized());
		app.MapPost("/post/{lease}", async (string lease, HttpRequest request) =>
		{
			var form = await request.ReadFormAsync();
			if (!Owns(UserOf(lease), form["productId"]) || string.IsNullOrEmpty(form["text"]) || string.IsNullOrEmpty(form["imageData"]))
				return Results.BadRequest();
			var post = new JsonObject
			{
				["id"] = Guid.NewGuid().ToString("N"),
				["product"] = (string)form["productId"],
				["text"] = (string)form["text"],
				["image"] = AddImage(form["imageData"]),
				["location"] = (string)form["location"],
				["access"] = form["access"] == "1" ? "1" : "0",
				["appInfo"] = (string)form["AppInfo"],
				["modified"] = (++modified).ToString()
			};
			posts.Add(post);
			return Results.Json(post);
		});
		app.MapGet("/image/{name}", (string name) => Image(name));
		app.MapGet("/imageThumb/{name}/{lease}", (string name, string lease) => UserOf(lease) == null ? Results.Unauthorized() : Image(name));

		app.Urls.Add(url);
		app.Start();
		Console.WriteLine($"Server on {url}");
		return app;
	}
}
