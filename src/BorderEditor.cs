using Xamarin.Forms;

namespace QuavoRia
{
	/// <summary>
	/// An Editor that the platform renderers draw with a border.
	/// </summary>
	public class BorderEditor : Editor
	{
	}
}
