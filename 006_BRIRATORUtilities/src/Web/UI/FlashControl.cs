/*
 * Renders a plugin movie as an object element with a nested embed element carrying the same movie.
 * Width, Height and Url live in ViewState. Render writes the same size on both elements, and
 * writes each size only when it has been set.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace BRIRATOR.Utilities.Web.UI 
{
	public class FlashControl : Control, INamingContainer 
	{
		/// <summary>
		/// Reading Width or Height while it is unset fails, since a missing ViewState entry cannot
		/// be unboxed to Unit. Render therefore tests the raw entry first.
		/// </summary>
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

		public string Url 
		{
			get 
			{
				return ViewState["Url"] as string; ; 
			}

			set 
			{
				ViewState["Url"] = value;
			}
		}

		protected override void Render(HtmlTextWriter writer)  
		{
			// Attributes queued before RenderBeginTag are attached to the tag it opens, so all of
			// the object's attributes must be added before it.
			writer.AddAttribute("classid", "clsid:D27CDB6E-AE6D-11cf-96B8-444553540000");
			writer.AddAttribute("codebase", "http://download.macromedia.com/pub/shockwave/cabs/flash/swflash.cab#version=6,0,23,0");
			if(ViewState["Width"] != null) 
			{
				// Uses Unit's text form: Unit.Pixel(400) gives "400px" and Unit.Percentage(50)
				// gives "50%".
				writer.AddAttribute(HtmlTextWriterAttribute.Width, Width.ToString());
			}
			
			if(ViewState["Height"] != null) 
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Height, Height.ToString());
			}

			writer.RenderBeginTag("object");
		
			// Each param gets its own attribute set and is opened and closed at once, so it sits
			// inside the object.
			writer.AddAttribute("name", "movie");
			writer.AddAttribute("value", Url );
			writer.RenderBeginTag("param");
			writer.RenderEndTag();

			writer.AddAttribute("name", "quality");
			writer.AddAttribute("value", "high");
			writer.RenderBeginTag("param");
			writer.RenderEndTag();

			// The embed carries the same url, quality and size as the object and its params.
			writer.AddAttribute("src", Url );
			writer.AddAttribute("quality", "high");
			writer.AddAttribute("pluginspage", "http://www.macromedia.com/shockwave/download/index.cgi?P1_Prod_Version=ShockwaveFlash");
			writer.AddAttribute("type", "application/x-shockwave-flash");
			if(ViewState["Width"] != null) 
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Width, Width.ToString());
			}
			
			if(ViewState["Height"] != null) 
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Height, Height.ToString());
			}
		
			writer.RenderBeginTag("embed");
			writer.RenderEndTag();


			// Closes the object opened earlier, so the embed lies inside it.
			writer.RenderEndTag();
		}
	}
}
