/*
 * Validator that checks an uploaded file's content type against comma-separated lists kept in
 * ViewState. The allowed list wins: when it is set, only listed types pass and the forbidden list
 * is ignored. Otherwise, types on the forbidden list fail.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;

namespace BRIRATOR.Utilities.Web.UI.WebControls 
{
	public class FileContentTypeValidator : BRIRATOR.Utilities.Web.UI.WebControls.BaseFileValidator 
	{
		public string AllowedContentTypes 
		{
			get 
			{
				return ViewState["AllowedContentTypes"] as string; 
			}

			set 
			{
				ViewState["AllowedContentTypes"] = value;
			}
		}
		
		public string ForbiddenContentTypes 
		{
			get 
			{
				return ViewState["ForbiddenContentTypes"] as string; 
			}

			set 
			{
				ViewState["ForbiddenContentTypes"] = value;
			}
		}

		protected override bool EvaluateIsValid() 
		{
			
			HttpPostedFile file = GetPostedFile();
			
			// No posted file, or neither list set, counts as valid.
			if(file != null) 
			{
				if(AllowedContentTypes != null) 
				{
					string[] types = AllowedContentTypes.ToLower().Split(','); //Testing is easier in all lower

					// Both sides are lowered, so with an allowed list of "image/png,image/jpeg" an
					// upload sent as IMAGE/PNG matches. Entries are not trimmed, so a space after
					// a comma becomes part of the entry.
					return Array.IndexOf(types, file.ContentType.ToLower() ) != -1;
				} 
				else if(ForbiddenContentTypes != null) 
				{
					string[] types = ForbiddenContentTypes.ToLower().Split(','); //Testing is easier in all lower

					return Array.IndexOf(types, file.ContentType.ToLower() ) == -1;
				}
			}

			return true;
		}
	}
}
