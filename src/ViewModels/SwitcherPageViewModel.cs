using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace QuavoRia.ViewModels
{
	/// <summary>
	/// The home pages and the one shown, the first at the start.
	/// </summary>
	public class SwitcherPageViewModel : INotifyPropertyChanged
	{
		HomeViewModel currentPage;

		public SwitcherPageViewModel()
		{
			Pages = App.MyPages.Select(page => new HomeViewModel(page)).ToList();
			currentPage = Pages.FirstOrDefault();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public List<HomeViewModel> Pages { get; }

		public HomeViewModel CurrentPage
		{
			get { return currentPage; }
			set
			{
				currentPage = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentPage)));
			}
		}
	}
}
