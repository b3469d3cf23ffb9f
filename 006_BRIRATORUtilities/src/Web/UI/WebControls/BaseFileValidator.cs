using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace BRIRATOR.Utilities.Web.UI.WebControls 
{
	public delegate void FileContentsValidateEventHandler(object sender, FileContentsValidateEventArgs e);

	/// <summary>
	/// Base of the validators that check the file posted through the control named by ControlToValidate.
	/// </summary>
	public abstract class BaseFileValidator : BaseValidator 
	{
		/// <summary>
		/// Returns the file posted through a FileUpload or HtmlInputFile, or null when no file was posted.
		/// </summary>
		protected HttpPostedFile GetPostedFile() 
		{
			Control control = NamingContainer.FindControl(ControlToValidate);
			HttpPostedFile file = null;

			if(control is FileUpload) 
			{
				file = ((FileUpload) control).PostedFile;
			}
			else if(control is HtmlInputFile) 
			{
				file = ((HtmlInputFile) control).PostedFile;
			}

			if(file != null && file.FileName.Length == 0) 
			{
				return null;
			}

			return file;
		}
	}
}
