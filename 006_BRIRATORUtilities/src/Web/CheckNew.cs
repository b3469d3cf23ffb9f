using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;

namespace BRIRATOR.Utilities.Web 
{
	public class CheckNew 
	{
		public static bool IsNew() 
		{
			return IsNew( DateTime.Now );
		}

    
		public static bool IsNew(DateTime dt) 
		{
			HttpContext context = HttpContext.Current;
			HttpRequest request = context.Request;
			HttpResponse response = context.Response;
			HttpSessionState session = context.Session;

			DateTime lastvisit;
			if(session["LastVisit"]==null) 
			{
				//Try get it from cookie
				HttpCookie cookie = request.Cookies["LastVisit"];
				if(cookie != null) //If no cookie, then just choose a week ago.
				{
					lastvisit = DateTime.Parse(cookie.Value);
				} 
				else 
				{
					lastvisit = DateTime.Now.AddDays(-7);
				}
				//And store it in the session
				session["LastVisit"]=lastvisit;
		
				//Then store the current time in the cookie for the next visit
				response.Cookies.Add(new HttpCookie("LastVisit", DateTime.Now.ToString()));
			} 
			else 
			{
				lastvisit = (DateTime) session["LastVisit"];
			}

			return dt > lastvisit;
		}
	}
}
