/*
 * Holds a user's profile for the server's JSON; aux starts empty, never null, for extra fields.
 */
using System.Collections.Generic;

namespace QuavoRia
{
	public class User
	{
		public string name { get; set; }
		public string email { get; set; }
		public string password { get; set; }
		public string imageData { get; set; }
		public Dictionary<string, string> aux { get; set; } = new Dictionary<string, string>();
	}
}
