/*
 * Holds a product's serial, name and image name as read from the server's JSON.
 */
namespace QuavoRia
{
	public class Product
	{
		public string serial { get; set; }
		public string name { get; set; }
		public string image { get; set; }
	}
}
