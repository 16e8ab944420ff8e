namespace QuavoRia
{
	/// <summary>
	/// A page of the home carousel, as the server gives it.
	/// </summary>
	public class QuaritraPage
	{
		public string title { get; set; }
		public string text { get; set; }
		public string image { get; set; }
	}
}
