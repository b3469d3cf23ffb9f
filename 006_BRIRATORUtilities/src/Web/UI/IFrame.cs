/*
 * Renders an iframe element whose attributes come from ViewState-backed properties. Each attribute
 * is written only when its entry has been set. The frame is named by the control's ClientID, and
 * any child controls are rendered between the opening and closing tags.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace BRIRATOR.Utilities.Web.UI 
{
	public class IFrame : Control, INamingContainer 
	{
		public Unit Width 
		{
			get 
			{ 
				return (Unit) ViewState["Width"]; 
			}

			set 
			{
				ViewState["Width"] = value;
			}
		}

		public Unit Height 
		{
			get 
			{ 
				return (Unit) ViewState["Height"]; 
			}

			set 
			{
				ViewState["Height"] = value;
			}
		}
		
		/// <summary>
		/// Written through Unit's text form, so Unit.Pixel(0) becomes frameborder="0px".
		/// </summary>
		public Unit FrameBorderWidth 
		{
			get 
			{ 
				return (Unit) ViewState["FrameBorderWidth"]; 
			}

			set 
			{
				ViewState["FrameBorderWidth"] = value;
			}
		}

		/// <summary>
		/// As with the Unit properties, reading MarginWidth or MarginHeight while unset fails the
		/// unboxing cast. Render checks the entry instead.
		/// </summary>
		public int MarginWidth 
		{
			get 
			{
				return (int) ViewState["MarginWidth"]; 
			}

			set 
			{
				ViewState["MarginWidth"] = value;
			}
		}

		public int MarginHeight 
		{
			get 
			{ 
				return (int) ViewState["MarginHeight"]; 
			}

			set 
			{
				ViewState["MarginHeight"] = value;
			}
		}

		public string NavigateUrl 
		{
			get 
			{
				return (string) ViewState["NavigateUrl"]; 
			}

			set 
			{
				ViewState["NavigateUrl"] = value;
			}
		}

		protected override void Render(HtmlTextWriter writer) 
		{
			// ClientID gives a name that is unique on the page, which link targets or scripts can
			// refer to.
			writer.AddAttribute(HtmlTextWriterAttribute.Name, ClientID);
			
			// Every attribute is queued before RenderBeginTag, which attaches them all to the
			// iframe tag.
			if(ViewState["NavigateUrl"] != null) 
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Src, NavigateUrl);
			}
			
			if(ViewState["Width"] != null) 
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Width, Width.ToString());
			}
			
			if(ViewState["Height"] != null) 
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Height, Height.ToString());
			}

			if(ViewState["FrameBorderWidth"] != null) 
			{
				writer.AddAttribute("frameborder", FrameBorderWidth.ToString() );
			}

			if(ViewState["MarginWidth"] != null) 
			{
				// Integer margins are written plainly: 10 gives marginwidth="10".
				writer.AddAttribute("marginwidth", MarginWidth.ToString() );
			}

			if(ViewState["MarginHeight"] != null) 
			{
				writer.AddAttribute("marginheight", MarginHeight.ToString() );
			}
			
			writer.RenderBeginTag(HtmlTextWriterTag.Iframe);
			// Child controls are written inside the iframe element.
			RenderChildren(writer);
			writer.RenderEndTag();
		}
	}
}
