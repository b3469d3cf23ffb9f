using System;

namespace jallaTia.Net.Mail.Imap
{
	/// <summary>
	/// Represents the method that handles the progress of reading data from the server
	/// </summary>
	public delegate void IMAP4ProgressEventHandler(object sender, IMAP4ProgressEventArgs e);

	/// <summary>
	/// Client event args that are passed while data is read from the server
	/// </summary>
	public class IMAP4ProgressEventArgs : EventArgs
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="read">Characters read so far</param>
		/// <param name="total">Characters to read</param>
		public IMAP4ProgressEventArgs(int read, int total)
		{
			this.read = read;
			this.total = total;
		}

		/// <summary>
		/// Characters read so far
		/// </summary>
		public int Read
		{
			get { return read; }
		}

		/// <summary>
		/// Characters to read
		/// </summary>
		public int Total
		{
			get { return total; }
		}

		/// <summary>
		/// Read implementation
		/// </summary>
		internal int read;

		/// <summary>
		/// Total implementation
		/// </summary>
		internal int total;
	}
}
