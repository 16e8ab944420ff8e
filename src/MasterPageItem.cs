/*
 * Holds a menu entry's title and the page type it names.
 */
using System;

namespace QuavoRia
{
	public class MasterPageItem
	{
		public string Title { get; set; }
		public Type TargetType { get; set; }
	}
}
