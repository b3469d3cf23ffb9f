/*
 * Radio button list that reorders its items before its child controls are built. Unless SortMode
 * is None, the items are copied out, sorted with ListItemComparer by text or value in the chosen
 * direction, and put back. When nothing is set in ViewState, SortMode defaults to Text and
 * SortDirection to Asc.
 */
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;


namespace BRIRATOR.Utilities.Web.UI.WebControls
{

	/// <summary>
	/// This list will sort the list items, and preallow over sorting if the ListSortMode is set to None
	/// </summary>
	public class SortedRadioButtonList : RadioButtonList,ISortedListControl
	{
		public SortedRadioButtonList()
		{
		}

		protected override void CreateChildControls() 
		{
			if( SortMode != ListSortMode.None )
			{
				// The copy holds the same ListItem objects, so the selected item and any
				// Attributes survive the clear and re-add. ArrayList.Sort is not stable, so items
				// that compare equal may swap places.
				ArrayList sortedList = new ArrayList(Items);
				sortedList.Sort(new ListItemComparer(this) );

				Items.Clear();

				foreach( ListItem item in sortedList )
				{
					Items.Add(item);
				}
			}

			CreateControlCollection();
		}

		public ListSortMode SortMode
		{
			get
			{
				if( this.ViewState[ "SortMode" ] != null) return (ListSortMode)this.ViewState[ "SortMode" ];
				else return ListSortMode.Text;
			}
			set
			{
				this.ViewState[ "SortMode" ] = value;
			}
		}

		public ListSortDirection SortDirection
		{
			get
			{
				if( this.ViewState[ "SortDirection" ] != null ) return (ListSortDirection)this.ViewState[ "SortDirection" ];
				else return ListSortDirection.Asc;
			}
			set
			{
				this.ViewState[ "SortDirection" ] = value;
			}
		}

	}
}
