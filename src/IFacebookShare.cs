using System.Collections.Generic;

namespace QuavoRia
{
	/// <summary>
	/// Shares a post on Facebook: "message" and the picture's URL as "source".
	/// </summary>
	public interface IFacebookShare
	{
		void Share(Dictionary<string, string> post);
	}
}
