namespace BRIRATOR.Utilities.Web.UI.WebControls
{
	/// <summary>
	/// A list control that sorts its items.
	/// </summary>
	public interface ISortedListControl
	{
		ListSortMode SortMode { get; set; }

		ListSortDirection SortDirection { get; set; }
	}

	/// <summary>
	/// What the items are sorted by; None keeps their order.
	/// </summary>
	public enum ListSortMode
	{
		None,
		Text,
		Value
	}

	public enum ListSortDirection
	{
		Asc,
		Desc
	}
}
