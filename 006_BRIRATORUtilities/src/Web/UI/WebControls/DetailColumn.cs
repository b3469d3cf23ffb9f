/*
 * Grid column that shows, in each data row, a DataList of the child rows reached through a named
 * DataRelation. InitializeCell puts an empty DataList into item cells and hooks the cell's
 * DataBinding. When the grid binds, the handler fetches the row's children and gives them to the
 * list, which binds to them as the cell goes on to bind its children.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace BRIRATOR.Utilities.Web.UI.WebControls 
{
	public class DetailColumn : DataGridColumn 
	{
		protected ITemplate _ItemTemplate;

		public string DataRelation 
		{
			get { return (string) ViewState["DataRelation"]; }
			set { ViewState["DataRelation"] = value; }
		}

		public ITemplate ItemTemplate  
		{
			get { return _ItemTemplate; }
			set { _ItemTemplate = value; }
		}

		public override void InitializeCell(TableCell cell, int columnIndex, ListItemType itemType) 
		{
			base.InitializeCell(cell, columnIndex, itemType);
			
			if( itemType == ListItemType.Item || itemType == ListItemType.AlternatingItem) 
			{
				DataList l = new DataList();
				l.ItemTemplate = ItemTemplate;
				cell.Controls.Add(l);

				cell.DataBinding += new EventHandler(cell_DataBinding);
			}
		}
		
		protected void cell_DataBinding(object sender, EventArgs e) 
		{
			if(DataRelation == null) 
			{
				throw new ArgumentException("Property DataRelation can not be null");
			}
			TableCell cell = (TableCell) sender;
			// Relies on the DataList being the cell's first control, as added in InitializeCell.
			DataList l = (DataList) cell.Controls[0];
			DataGridItem item = (DataGridItem) cell.NamingContainer;
			// The grid must be bound to a DataView or DataTable, so that each item is a
			// DataRowView.
			DataRowView row = (DataRowView) item.DataItem;
			// The relation named by DataRelation must exist in the row's DataSet.
			DataRow[] rows = row.Row.GetChildRows(DataRelation);
			l.DataSource = rows;
		}
	}
}
