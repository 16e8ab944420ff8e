/*
 * Shows items in a horizontal stack inside a horizontal scroll view, one page-wide view per item,
 * and keeps the scroll position and SelectedItem in step. Setting ItemsSource rebuilds the views
 * from ItemTemplate, which must already be set. Scrolling selects the nearest page's item, and
 * setting SelectedItem scrolls to it. OnSizeAllocated keeps every view as wide as the carousel.
 */
using System;
using System.Collections;
using Xamarin.Forms;

namespace QuavoRia.Controls
{
	/// <summary>
	/// Shows its items side by side, each as wide as the carousel; a swipe scrolls to another item
	/// and selects it, and a selected item is scrolled to.
	/// </summary>
	public class CarouselLayout : ScrollView
	{
		public enum IndicatorStyleEnum
		{
			Dots
		}

		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(CarouselLayout), null,
			propertyChanged: (bindable, oldValue, newValue) => ((CarouselLayout)bindable).CreateItems());

		public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(CarouselLayout), null, BindingMode.TwoWay,
			propertyChanged: (bindable, oldValue, newValue) => ((CarouselLayout)bindable).ScrollToSelectedItem());

		readonly StackLayout stack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };

		public CarouselLayout()
		{
			Orientation = ScrollOrientation.Horizontal;
			Content = stack;
			Scrolled += (sender, e) =>
			{
				// For ScrollX 700 on a 320-wide carousel, 700 / 320 rounds to item 2; Math.Min
				// keeps an overscroll past the end on the last item.
				if (Width > 0 && ItemsSource?.Count > 0)
					SelectedItem = ItemsSource[Math.Min((int)Math.Round(ScrollX / Width), ItemsSource.Count - 1)];
			};
		}

		public IndicatorStyleEnum IndicatorStyle { get; set; }
		public DataTemplate ItemTemplate { get; set; }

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

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			foreach (var view in stack.Children)
				view.WidthRequest = width;
		}

		void CreateItems()
		{
			stack.Children.Clear();
			foreach (var item in ItemsSource)
			{
				var view = (View)ItemTemplate.CreateContent();
				view.BindingContext = item;
				view.WidthRequest = Width;
				stack.Children.Add(view);
			}
		}

		void ScrollToSelectedItem()
		{
			var x = ItemsSource.IndexOf(SelectedItem) * Width;
			// IndexOf gives -1 for an item not in the list, so x is negative and nothing scrolls;
			// a carousel already at x does not scroll either.
			if (Width > 0 && x >= 0 && x != ScrollX)
				ScrollToAsync(x, 0, true);
		}
	}
}
