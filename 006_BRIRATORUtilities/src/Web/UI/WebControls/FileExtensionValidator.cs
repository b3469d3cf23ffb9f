/*
 * Validator that accepts or rejects an upload by the extension of its client file name, using
 * comma-separated allowed or forbidden lists kept in ViewState. When the allowed list is set it
 * takes precedence, and the forbidden list is then ignored.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;

namespace BRIRATOR.Utilities.Web.UI.WebControls 
{
	public class FileExtensionValidator : BRIRATOR.Utilities.Web.UI.WebControls.BaseFileValidator 
	{
		public string AllowedExtensions 
		{
			get 
			{
				return ViewState["AllowedExtensions"] as string; 
			}

			set 
			{
				ViewState["AllowedExtensions"] = value;
			}
		}
		
		public string ForbiddenExtensions 
		{
			get 
			{
				return ViewState["ForbiddenExtensions"] as string; 
			}

			set 
			{
				ViewState["ForbiddenExtensions"] = value;
			}
		}

		protected override bool EvaluateIsValid() 
		{
			
			HttpPostedFile file = GetPostedFile();
			
			if(file != null) 
			{
				// Path.GetExtension keeps the leading dot, so "Photo.JPG" gives ".jpg". List
				// entries must therefore be written like ".jpg,.png".
				string fileextension = Path.GetExtension(file.FileName).ToLower();

				if(AllowedExtensions != null) 
				{
					string[] extensions = AllowedExtensions.ToLower().Split(','); //Testing is easier in all lower

					return Array.IndexOf(extensions, fileextension) != -1;
				} 
				else if(ForbiddenExtensions != null) 
				{
					string[] extensions = ForbiddenExtensions.ToLower().Split(','); //Testing is easier in all lower

					return Array.IndexOf(extensions, fileextension) == -1;
				}
			}

			// No posted file, or neither list set, passes.
			return true;
		}
	}
}
