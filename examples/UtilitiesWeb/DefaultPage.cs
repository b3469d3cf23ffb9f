/*
 * Demo page that wires several BRIRATOR.Utilities controls on each load. It builds a UrlBuilder
 * for the current request and may redirect, fills two lists on the first request, and points a
 * scraping control at Scraped.html with a content filter and a file validator. It then binds a
 * grid to a people table related to an orders table, whose rows a template renders.
 */
using System;
using System.Data;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using BRIRATOR.Utilities.Web;
using BRIRATOR.Utilities.Web.UI;
using BRIRATOR.Utilities.Web.UI.WebControls;

namespace UtilitiesWeb
{
	/// <summary>
	/// Example page for the BRIRATOR.Utilities controls, served by Mono's ASP.NET FastCGI server
	/// (fastcgi-mono-server4) behind nginx.
	/// ?go=1 navigates to this page with page=2 added to the query string.
	/// </summary>
	public class DefaultPage : Page
	{
		protected Label isNew, self;
		protected BRIRATOR.Utilities.Web.UI.WebControls.DropDownList colors;
		protected BRIRATOR.Utilities.Web.UI.WebControls.ListBox shapes;
		protected DataGrid grid;
		protected ScrapeWebpage scrape;
		protected FileContentsValidator contents;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			UrlBuilder url = new UrlBuilder(this);
			// A go parameter triggers Navigate with go removed and page set to 2; the new query
			// has no go, so the target does not redirect again.
			if (Request.QueryString["go"] != null)
			{
				url.QueryString.Remove("go");
				url.QueryString["page"] = "2";
				url.Navigate();
			}
			self.Text = url.ToString();
			isNew.Text = CheckNew.IsNew(DateTime.Now.AddDays(-1)).ToString();

			// Items are added only on the first request, not on postbacks.
			if (!IsPostBack)
			{
				colors.Items.Add(new ListItem("red", "r"));
				colors.Items[0].Attributes["style"] = "color: red";
				shapes.Items.Add(new ListItem("circle", "c"));
				shapes.Items[0].Attributes["title"] = "round";
			}

			// The builder is reused after self has shown the full URL: clearing the query and
			// renaming the page gives Scraped.html with no query string.
			url.QueryString.Clear();
			url.PageName = "Scraped.html";
			scrape.Url = url.ToString();
			// Handlers are attached on every load, because each request gets a new page instance.
			scrape.ParsePage += delegate(object sender, ParsePageEventArgs args)
			{
				args.PageContents = args.PageContents.Replace("<html><body>", "").Replace("</body></html>", "");
			};
			contents.FileContentsValidate += delegate(object sender, FileContentsValidateEventArgs args)
			{
				args.IsValid = new StreamReader(args.InputStream).ReadToEnd().StartsWith("OK");
			};

			DataSet data = new DataSet();
			DataTable people = data.Tables.Add("People");
			people.Columns.Add("Id", typeof(int));
			people.Columns.Add("First");
			people.Columns.Add("Last");
			people.Rows.Add(1, "Ada", "Lovelace");
			DataTable orders = data.Tables.Add("Orders");
			orders.Columns.Add("PersonId", typeof(int));
			orders.Columns.Add("Item");
			orders.Rows.Add(1, "engine");
			orders.Rows.Add(1, "notes");
			data.Relations.Add("PersonOrders", people.Columns["Id"], orders.Columns["PersonId"]);
			((DetailColumn)grid.Columns[1]).ItemTemplate = new OrderItemTemplate();
			grid.DataSource = people.DefaultView;
			grid.DataBind();
		}
	}

	/// <summary>
	/// Shows the Item of an order row in the DetailColumn's list.
	/// </summary>
	public class OrderItemTemplate : ITemplate
	{
		public void InstantiateIn(Control container)
		{
			Literal item = new Literal();
			item.DataBinding += delegate
			{
				// The container must be a DataListItem whose DataItem is a DataRow with an Item
				// column; anything else fails the casts.
				item.Text = "<i>" + ((DataRow)((DataListItem)container).DataItem)["Item"] + "</i>";
			};
			container.Controls.Add(item);
		}
	}

	/// <summary>
	/// A skinned control: fills the Label of its skin.
	/// </summary>
	public class Greeting : SkinedControl
	{
		protected override void Initialize(Control skinControl)
		{
			((Label)skinControl.FindControl("name")).Text = "skinned world";
		}
	}
}
