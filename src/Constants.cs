namespace QuavoRia
{
	public static class Constants
	{
		// The platform's start sets the server's address.
		public static string WebServiceUrl = "http://localhost:5080";
		public static int ImageWidth = 640;
		public static int ImageHeight = 640;
		public static int ImageCompression = 80;
	}
}
