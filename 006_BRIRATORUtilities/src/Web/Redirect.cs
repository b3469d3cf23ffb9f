/*
 * Asks a URI once, without following redirects, and returns where its Location header points, or
 * null.
 */
using System;
using System.Net;

namespace BRIRATOR.Utilities.Web
{
	public class Redirect
	{
		public static Uri GetRedirectUri( Uri uri )
		{
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create( uri );
				request.AllowAutoRedirect = false;
				HttpWebResponse response = (HttpWebResponse)request.GetResponse();

				string location = response.GetResponseHeader( "Location" );
				response.Close();

				// A relative Location resolves against the requested URI.
				if ( !String.IsNullOrEmpty( location ) )
					return new Uri( uri, location );
				else
					return null;
			}
			catch
			{
				return null;	//Redirect failed
			}
		}
	}
}
