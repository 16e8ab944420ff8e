/*
 * Draws one BoxView dot per item of ItemsSource and fades every dot but the one whose item is
 * SelectedItem. Replacing ItemsSource rebuilds the dots and reapplies the selection, while
 * changing SelectedItem only updates opacities. DotSize and DotColor are read when the dots are
 * built, so they must be set before ItemsSource.
 */
using System.Collections;
using Xamarin.Forms;

namespace QuavoRia.Controls
{
	/// <summary>
	/// One dot for each item; the selected item's dot is opaque, the others faint.
	/// </summary>
	public class PagerIndicatorDots : StackLayout
	{
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(PagerIndicatorDots), null,
			propertyChanged: (bindable, oldValue, newValue) => ((PagerIndicatorDots)bindable).CreateDots());

		public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(PagerIndicatorDots), null,
			propertyChanged: (bindable, oldValue, newValue) => ((PagerIndicatorDots)bindable).SelectDot());

		public PagerIndicatorDots()
		{
			Orientation = StackOrientation.Horizontal;
			HorizontalOptions = LayoutOptions.Center;
		}

		public double DotSize { get; set; }
		public Color DotColor { get; set; }

		public IList ItemsSource
		{
			get { return (IList)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public object SelectedItem
		{
			get { return GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}

		void CreateDots()
		{
			Children.Clear();
			foreach (var item in ItemsSource)
				Children.Add(new BoxView { WidthRequest = DotSize, HeightRequest = DotSize, Color = DotColor });
			SelectDot();
		}

		void SelectDot()
		{
			for (var i = 0; i < Children.Count; i++)
				Children[i].Opacity = ItemsSource[i] == SelectedItem ? 1 : 0.3;
		}
	}
}
