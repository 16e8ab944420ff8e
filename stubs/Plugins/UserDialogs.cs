// Stand-in for Acr.UserDialogs (not served by any registry): the loading dialog, written out as text.
using System;

namespace Acr.UserDialogs
{
	public class UserDialogs
	{
		public static UserDialogs Instance { get; } = new UserDialogs();

		public void ShowLoading(string title) => Console.WriteLine($"[loading: {title}]");

		public void HideLoading() => Console.WriteLine("[loading hidden]");
	}
}
