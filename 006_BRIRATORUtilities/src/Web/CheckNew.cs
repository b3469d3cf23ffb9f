/*
 * Decides whether a time is newer than the visitor's previous visit. The previous-visit time is
 * worked out once per session, from a cookie or else a week-ago fallback, and is then kept in
 * session state. Later calls in the same session compare against that same value, while the cookie
 * is rewritten with the current time for the next session.
 */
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
			// Needs a current request with session state enabled. The stored session entry must be
			// a DateTime, because the else branch unboxes it.
			HttpContext context = HttpContext.Current;
			HttpRequest request = context.Request;
			HttpResponse response = context.Response;
			HttpSessionState session = context.Session;

			DateTime lastvisit;
			// Only the first call in a session reads the cookie and rewrites it. Later calls take
			// the cached session value.
			if(session["LastVisit"]==null) 
			{
				//Try get it from cookie
				HttpCookie cookie = request.Cookies["LastVisit"];
				if(cookie != null) //If no cookie, or one that is no date, then just choose a week ago.
				{
					if(!DateTime.TryParse(cookie.Value, out lastvisit))
					{
						lastvisit = DateTime.Now.AddDays(-7);
					}
				} 
				else 
				{
					lastvisit = DateTime.Now.AddDays(-7);
				}
				//And store it in the session
				session["LastVisit"]=lastvisit;
		
				//Then store the current time in the cookie for the next visit, kept for a year
				HttpCookie visit = new HttpCookie("LastVisit", DateTime.Now.ToString());
				visit.Expires = DateTime.Now.AddYears(1);
				response.Cookies.Add(visit);
			} 
			else 
			{
				lastvisit = (DateTime) session["LastVisit"];
			}

			// Example: with the last visit on Monday 09:00, an item dated Tuesday returns true and
			// one dated Sunday returns false.
			return dt > lastvisit;
		}
	}
}
