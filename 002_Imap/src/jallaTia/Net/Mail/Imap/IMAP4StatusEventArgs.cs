using System;

namespace jallaTia.Net.Mail.Imap
{
	/// <summary>
	/// Client event args that are passed when a status update to the server has been made
	/// </summary>
	public class IMAP4StatusEventArgs : EventArgs
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="statusResponse">Status response</param>
		/// <param name="tag">Tag for this status line</param>
		/// <param name="responseCode">Textual explanation for the status</param>
		/// <param name="statusMessage">Status message text</param>
		public IMAP4StatusEventArgs(IMAP4StatusResponse statusResponse, string tag, string responseCode,
			string statusMessage)
		{
			this.statusResponse = statusResponse;
			this.tag = tag;
			this.responseCode = responseCode;
			this.statusMessage = statusMessage;
		}

		/// <summary>
		/// Status response
		/// </summary>
		public IMAP4StatusResponse StatusResponse
		{
			get { return statusResponse; }
		}

		/// <summary>
		/// Tag for this status line
		/// </summary>
		public string Tag
		{
			get { return tag; }
		}

		/// <summary>
		/// Textual explanation for the status
		/// </summary>
		public string ResponseCode
		{
			get { return responseCode; }
		}

		/// <summary>
		/// Status message text
		/// </summary>
		public string StatusMessage
		{
			get { return statusMessage; }
		}

		/// <summary>
		/// Status represented by an enum
		/// </summary>
		internal IMAP4StatusResponse statusResponse;

		/// <summary>
		/// Tag of this message
		/// </summary>
		internal string tag;

		/// <summary>
		/// Response code contained in this status
		/// </summary>
		internal string responseCode;

		/// <summary>
		/// Status text
		/// </summary>
		internal string statusMessage;
	}
}
