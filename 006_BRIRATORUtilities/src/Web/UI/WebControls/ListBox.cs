/*
 * List box that writes its own option elements, so each ListItem's Attributes are emitted along
 * with its value, its selected state and its HTML-encoded text.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace BRIRATOR.Utilities.Web.UI.WebControls 
{
	public class ListBox : System.Web.UI.WebControls.ListBox 
	{
		protected override void RenderContents(HtmlTextWriter writer)
		{
			foreach( ListItem item in Items )
			{
				//Write value
				writer.AddAttribute(HtmlTextWriterAttribute.Value, item.Value, true);
			    
				//Let's mark it as selected if selected
				if ( item.Selected )
				{
					writer.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
				}
			       
				//let's check for any attributes, and print them as well
				foreach ( string key in item.Attributes.Keys )
				{
					writer.AddAttribute(key, item.Attributes[key]);
				}

				// Every attribute queued above for this item attaches to the option tag opened
				// here. Anything added after this point would land on the next tag instead.
				writer.RenderBeginTag(HtmlTextWriterTag.Option);
				HttpUtility.HtmlEncode(item.Text, writer); //Write text
				writer.RenderEndTag();
			}            
		} 
	}
}
