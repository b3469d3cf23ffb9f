/*
 * Renders a single meta element. Its name and content attributes come from two ViewState-backed
 * properties, which the constructors can set up front.
 */
namespace BRIRATOR.Utilities.Web.UI 
{
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	public class MetaTag : Control 
	{
		public MetaTag() 
		{}

		public MetaTag(string name) 
		{
			Name = name;
		}

		public MetaTag(string name, string content) 
		{
			Name = name;
			Content = content;
		}

		public string Name 
		{
			get 
			{
				return (string) ViewState["Name"] ;
			}

			set 
			{
				ViewState["Name"] = value;
			}
		}

		public string Content 
		{
			get 
			{
				return (string) ViewState["Content"];
			}

			set 
			{
				ViewState["Content"] = value;
			}
		}

		/// <summary>
		/// Renders the control content.
		/// </summary>
		/// <param name="writer"></param>
		protected override void Render(HtmlTextWriter writer) 
		{
			// Both attributes are queued before the tag opens, and the element is closed at once,
			// giving an empty meta element.
			writer.AddAttribute("name", Name );
			writer.AddAttribute("content", Content );
			writer.RenderBeginTag("meta");
			writer.RenderEndTag();
		}
	}
}
