/*
 * Shows the contents of another web page inside this control. CreateChildControls first looks in
 * the application cache under a key built from Url. On a miss it fetches the page, raises
 * ParsePage so handlers can rewrite the text, and caches the rewritten result. RenderContents then
 * writes that text inside the control's tag without encoding. The fetch, cache and event steps are
 * virtual, so a subclass can replace any of them.
 */
using System;
using System.IO;
using System.Net;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace BRIRATOR.Utilities.Web.UI.WebControls 
{	
	public class ParsePageEventArgs : EventArgs
	{
		private string _PageContents;
		
		/// <summary>
		/// Private, so args always start from given contents.
		/// </summary>
		private ParsePageEventArgs() {}
		public ParsePageEventArgs( string pageContents )
		{
			_PageContents = pageContents;
		}
		
		public string PageContents
		{
			get { return _PageContents; }
			set { _PageContents = value; }
		}
	}
	
	public class ScrapeWebpage : System.Web.UI.WebControls.WebControl
	{
		public delegate void ParsePageEventHandler(object sender, ParsePageEventArgs e);

		public event ParsePageEventHandler ParsePage;
		
		protected string _PageContents;

		public string Url
		{
			get
			{
				if( ViewState["Url"] == null ) return null;
				return (string)ViewState["Url"];
			}
			set
			{
				ViewState["Url"] = value;
			}
		}
		
		
		public bool EnableCaching
		{
			get
			{
				// Caching is on unless it is turned off.
				if( ViewState["EnableCaching"] == null ) return true;
				return (bool) ViewState["EnableCaching"];
			}
			set
			{
				ViewState["EnableCaching"] = value;
			}
		}

		
		
		protected override void CreateChildControls() 
		{
			_PageContents = LoadFromCache();

			// Only a cache miss fetches and raises ParsePage. A hit returns text that was already
			// parsed, so handlers do not run again for that Url.
			if( _PageContents == null ) 
			{		
				// A null Url fetches nothing. The contents stay null unless a ParsePage handler
				// replaces them.
				_PageContents = Fetch(Url);
				
				ParsePageEventArgs args = new ParsePageEventArgs(_PageContents);
				OnParsePage(args);
				_PageContents = args.PageContents;
				
				// A null result is not cached, so the next request tries again.
				SaveInCache(_PageContents);
			}
		}

		protected virtual string Fetch(string url) 
		{
			if(url != null) 
			{
				WebRequest page = WebRequest.Create(url);
				// Failures in the request or the read are not caught here and reach the page.
				WebResponse response = page.GetResponse();
			
				// StreamReader picks the encoding from a byte order mark, or uses UTF-8 when there
				// is none.
				StreamReader read = new StreamReader(response.GetResponseStream());

				string contents = read.ReadToEnd();
				response.Close();
				return contents;
			} 
			else 
			{
				return null;
			}
		}

		protected virtual void SaveInCache(string data) 
		{
			if(EnableCaching && data != null) 
			{
				System.Web.Caching.Cache cache = HttpContext.Current.Cache;

				// The key joins a fixed prefix to the Url, so every instance showing the same Url
				// shares one entry across all users.
				cache["scrapewebpage_" + Url] = data;
			}
		}


		protected virtual string LoadFromCache() 
		{
			if(EnableCaching) 
			{
				System.Web.Caching.Cache cache = HttpContext.Current.Cache;
				object obj = cache["scrapewebpage_" + Url ] ;

				if(obj != null) 
				{
					return (string) obj;
				} 
				else 
				{
					return null;
				}
			} 
			else 
			{
				return null;
			}
		}

		protected virtual void OnParsePage(ParsePageEventArgs e) 
		{
			if( ParsePage != null )
			{
				ParsePage(this,e );
			}
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			writer.Write(_PageContents);
		}
	}
}
