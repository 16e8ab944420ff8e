/*
 * Turns a HomeViewModel collection into grid columns, one equal star-width column per item; three
 * items give three columns of 1* each, so every column gets a third of the width.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using QuavoRia.ViewModels;
using Xamarin.Forms;

namespace QuavoRia
{
	public class SpacingConverter : IValueConverter
	{
		public SpacingConverter()
		{
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var list = value as IEnumerable<HomeViewModel>;
			var columnDefinitionCollection = new ColumnDefinitionCollection();

			foreach (var item in list)
			{
				columnDefinitionCollection.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			}

			return columnDefinitionCollection;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Binding is one-way; writing back always throws.
			throw new NotSupportedException();
		}
	}
}
