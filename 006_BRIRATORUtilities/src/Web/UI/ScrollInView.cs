/*
 * Marks its place with an empty span, then emits an inline script that scrolls that span into
 * view.
 */
using System;
using System.Text;

namespace BRIRATOR.Utilities.Web.UI 
{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	public class ScrollInView : Control 
	{
		protected override void Render(HtmlTextWriter writer) 
		{
			writer.AddAttribute(HtmlTextWriterAttribute.Id, "siv");
			// The span is written before the script, so it already exists when the script looks it
			// up through document.all.
			writer.RenderBeginTag(HtmlTextWriterTag.Span);
			writer.RenderEndTag();

			StringBuilder script = new StringBuilder();
			script.Append("<script language=\"javascript\">");
			script.Append("document.all.siv.scrollIntoView();");
			script.Append("</");
			script.Append("script>");
			writer.WriteLine(script.ToString());
		}
	}
}
