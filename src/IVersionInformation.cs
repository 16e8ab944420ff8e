/*
 * Declares the platform service that reports the app's version as text.
 */
namespace QuavoRia
{
	public interface IVersionInformation
	{
		string GetVersionInformation();
	}
}
