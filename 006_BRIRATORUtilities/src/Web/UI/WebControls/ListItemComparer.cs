/*
 * Orders ListItems for the sorted list controls. It reads the owner's SortMode and SortDirection
 * on every comparison, so it follows their current settings.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;

namespace BRIRATOR.Utilities.Web.UI.WebControls 
{	
	internal class ListItemComparer : IComparer
	{
		private ISortedListControl _owner;
		/// <summary>
		/// Private, so every comparer has an owner to read its settings from.
		/// </summary>
		private ListItemComparer() {}

		public ListItemComparer( ISortedListControl owner )
		{
			_owner = owner;
		}
		
		public int Compare( object x, object y )
		{
			int result = 0;
			
			ListItem itemX = (ListItem) x;
			ListItem itemY = (ListItem) y;

			if( _owner.SortMode == ListSortMode.Text )
			{
				// String.Compare uses the current culture.
				result = String.Compare( itemX.Text, itemY.Text );
			}
			else
			{
				result = String.Compare( itemX.Value, itemY.Value );
			}
			
			if( _owner.SortDirection == ListSortDirection.Desc )
			{
				// Example: "b" against "a" gives 1, which is flipped to -1, so "b" sorts first.
				result *= -1; //flip the direction
			}
			
			return result;
		}
	}
}
