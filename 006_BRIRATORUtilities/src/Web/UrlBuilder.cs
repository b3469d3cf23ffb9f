using System;
using System.Collections.Specialized;
using System.Web;
using System.Windows.Forms;

namespace BRIRATOR.Utilities.Web
{
	/// <summary>
	/// A simple class to modify or create URL's
	/// </summary>
	public class UrlBuilder:UriBuilder
	{
		private StringDictionary _queryString=null;
		/// <summary>
		/// Created on first access so builders made without a URL can still collect parameters.
		/// </summary>
		public StringDictionary QueryString
		{
			get
			{
				if(_queryString==null){_queryString=new StringDictionary();}
				return _queryString;
			}
		}


		/// <summary>
		/// The part of the path after the last slash; the setter keeps the directory and replaces
		/// only that part.
		/// </summary>
		public string PageName
		{
			get
			{
				string itms=base.Path;
				return itms.Substring(itms.LastIndexOf("/")+1);
			}
			set
			{
				string itms=base.Path;
				itms=itms.Substring(0,itms.LastIndexOf("/"));
				base.Path = itms + "/" + value;
			}
		}

		public UrlBuilder() : base()
		{
		}

		public UrlBuilder(string uri) : base(uri)
		{
			PopulateQueryString();
		}

		public UrlBuilder(Uri uri) : base(uri)
		{
			PopulateQueryString();
		}

		public UrlBuilder(string schemeName, string hostName) : base(schemeName,hostName)
		{}

		public UrlBuilder(string scheme, string host, int portNumber) : base(scheme,host,portNumber)
		{}

		public UrlBuilder(string scheme, string host, int port, string pathValue) : base(scheme, host, port, pathValue) 
		{}
		
		public UrlBuilder(string scheme, string host, int port, string path, string extraValue) : base (scheme, host, port, path, extraValue)
		{}
		
		// with this constructor you don't need to do Page.Request.Url
		public UrlBuilder(System.Web.UI.Page page) : base(page.Request.Url.AbsoluteUri)
		{
			PopulateQueryString();
		}

		/// <summary>
		/// Overrides UriBuilder.ToString, so a call through a base reference rebuilds the query too;
		/// the Uri is made from base.ToString, since UriBuilder.Uri calls back into ToString.
		/// </summary>
		public override string ToString()
		{
			GetQueryString();
			return new Uri(base.ToString()).AbsoluteUri;
		}

		public void Navigate()
		{
			_Navigate(true);
		}

		// Allows you decide weather or not to to end response (which kills the page)
		public void Navigate(bool endResponse)
		{
			_Navigate(endResponse);
		}


		private void _Navigate(bool endResponse)
		{
			string itms=ToString();
			HttpContext.Current.Response.Redirect(itms,endResponse);
		}

		/// <summary>
		/// Splits the query on '&amp;' and '=' without decoding; a key without '=' gets an empty
		/// value and a repeated key keeps the last value.
		/// </summary>
		private void PopulateQueryString()
		{
			string q=base.Query;
			if(q == string.Empty || q == null){return;}
			if(_queryString==null){_queryString=new StringDictionary();}
			_queryString.Clear();
			// Drops the leading '?' that UriBuilder.Query includes.
			q=q.Substring(1);
			foreach(string pairs in q.Split('&'))
			{
				string[] data=pairs.Split('=');
				_queryString[data[0]]=data.Length>1?data[1]:string.Empty;
			}
		}

		/// <summary>
		/// Writes the dictionary back into the query; keys and values are joined as they stand,
		/// with no encoding. StringDictionary stores keys in lower case.
		/// </summary>
		private void GetQueryString()
		{
			int qsLength=QueryString.Count;
			if(qsLength==0){base.Query=string.Empty;return;}
			
			string[] keysArr=new string[qsLength],valuesArr=new string[qsLength],itmsArr=new string[qsLength];
			_queryString.Keys.CopyTo(keysArr,0);
			_queryString.Values.CopyTo(valuesArr,0);

			for(int i=0; i<qsLength;i++)
			{itmsArr[i]=keysArr[i] + "=" + valuesArr[i];}

			base.Query = string.Join("&",itmsArr);
		}
	}
}
