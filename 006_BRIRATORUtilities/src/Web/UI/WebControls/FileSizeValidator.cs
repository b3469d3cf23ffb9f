/*
 * Validator that passes an uploaded file only if its length in bytes is at most MaxFileSize. With
 * no file posted, it passes.
 */
using System.Web;
using System.Web.UI.WebControls;

namespace BRIRATOR.Utilities.Web.UI.WebControls 
{
	public class FileSizeValidator : BRIRATOR.Utilities.Web.UI.WebControls.BaseFileValidator 
	{
		public long MaxFileSize 
		{
			get 
			{
				// When unset, the limit is long.MaxValue, so any size passes.
				return ViewState["MaxFileSize"] == null ? long.MaxValue : (long) ViewState["MaxFileSize"];
			}

			set 
			{
				ViewState["MaxFileSize"] = value;
			}
		}

		protected override bool EvaluateIsValid() 
		{
			HttpPostedFile file = GetPostedFile();
			
			if(file != null) 
			{
				return file.ContentLength <= MaxFileSize;
			}

			return true;
		}
	}
}
