/*
 * Lets page code judge an uploaded file's contents. EvaluateIsValid wraps the posted file's input
 * stream in event args, raises FileContentsValidate, and returns whatever IsValid the handlers
 * leave on those args.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;

namespace BRIRATOR.Utilities.Web.UI.WebControls 
{
	public class FileContentsValidateEventArgs : EventArgs
	{
		private Stream inputStream;
		/// <summary>
		/// Starts false, so a handler must set it to true for the file to pass.
		/// </summary>
		private bool isValid;

		public FileContentsValidateEventArgs(Stream inputStream)
		{
			this.inputStream = inputStream;
		}

		public Stream InputStream
		{
			get { return inputStream; }
		}

		public bool IsValid
		{
			get { return isValid; }
			set { isValid = value; }
		}
	}

	public class FileContentsValidator : BaseFileValidator 
	{
		private FileContentsValidateEventHandler validateEvent;

		public event FileContentsValidateEventHandler FileContentsValidate 
		{			
			add
			{
				// Handlers are added and removed under a lock on this instance.
				lock (this)
				{
					validateEvent += value;
				}
			}
	
			remove
			{
				lock (this)
				{
					validateEvent -= value;
				}
			}
		}

		protected override bool EvaluateIsValid() 
		{
			HttpPostedFile file = GetPostedFile();
			
			if(file != null) 
			{
				FileContentsValidateEventArgs args = new FileContentsValidateEventArgs(file.InputStream);
				OnFileContentsValidate(args);
				// With no handler subscribed, IsValid keeps its false default and every upload
				// fails. With several handlers, they all share one args object, so the last one to
				// write IsValid decides.
				return args.IsValid;
			}
      
			// No posted file counts as valid.
			return true;
		}

		protected void OnFileContentsValidate(FileContentsValidateEventArgs e)
		{
			if (validateEvent!= null)
				validateEvent ( this, e );
		}
	}
}
