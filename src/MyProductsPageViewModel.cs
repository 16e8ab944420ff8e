/*
 * Holds products in a collection that notifies bound views of adds and removes.
 */
using System.Collections.ObjectModel;

namespace QuavoRia
{
	public class MyProductsPageViewModel
	{
		public ObservableCollection<Product> Products { get; set; }
	}
}
