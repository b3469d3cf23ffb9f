/*
 * Grid column that fills each data cell by reading several fields of the row's data item and
 * formatting them with one composite format string. InitializeCell hooks the cell's DataBinding
 * for data rows. The handler does the lookups and adds the result to the cell as a Literal.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace BRIRATOR.Utilities.Web.UI.WebControls 
{
	public class MultipleFieldsColumn : DataGridColumn 
	{
		public string DataFields 
		{
			get { return (string) ViewState["DataFields"]; }
			set { ViewState["DataFields"] = value; }
		}

		public string DataFormatString  
		{
			get { return (string) ViewState["DataFormatString"]; }
			set { ViewState["DataFormatString"] = value;}
		}

		public override void InitializeCell(TableCell cell, int columnIndex, ListItemType itemType) 
		{
			base.InitializeCell (cell, columnIndex, itemType);
			
			if( itemType == ListItemType.Item || itemType == ListItemType.AlternatingItem) 
			{
				cell.DataBinding += new EventHandler(cell_DataBinding);
			}
		}
		
		protected void cell_DataBinding(object sender, EventArgs e) 
		{
			// Both properties are checked at binding time, not when set, so a missing one fails
			// only when the grid binds.
			if(DataFields == null) 
			{
				throw new ArgumentException("Property DataFields can not be null");
			}

			if(DataFormatString == null) 
			{
				throw new ArgumentException("Property DataFormatString can not be null");
			}

			TableCell cell = (TableCell) sender;
			DataGridItem item = (DataGridItem) cell.NamingContainer;

			// Example: DataFields "LastName,FirstName" with DataFormatString "{1} {0}" gives "Ann
			// Lee" for FirstName Ann and LastName Lee. Names are not trimmed, and every index in
			// the format must be below the field count.
			string[] datafields = DataFields.Split(',');
			object[] args = new object[datafields.Length];
			for(int i = 0; i < datafields.Length; i++) 
			{
				args[i] = DataBinder.Eval(item.DataItem, datafields[i]);
			}
			
			string text = string.Format(DataFormatString, args);

			// A Literal writes its text as is, so any markup in the values reaches the page
			// unchanged.
			Literal l = new Literal();
			l.Text = text;
			cell.Controls.Add(l);
		}
	}
}
