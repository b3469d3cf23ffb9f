using System;
using System.IO;

namespace jallaTia.Net.Mail.Imap
{
	/// <summary>
	/// IMAP4 client side of a server's response stream: reads the server's responses one at a time.
	/// </summary>
	public class IMAP4
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="serverResponses">The server's response stream</param>
		public IMAP4(TextReader serverResponses)
		{
			parser = new ImapResponseParser(new BufferedScanner(serverResponses), this);
		}

		/// <summary>
		/// Reads and parses the next response of the server; its kind is EndOfData when the stream has ended.
		/// </summary>
		public ResponseToken ReadResponse()
		{
			return parser.NextResponse();
		}

		/// <summary>
		/// Occurs while the data of a literal is read
		/// </summary>
		public event IMAP4ProgressEventHandler OnProgress
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { onProgress += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { onProgress -= value; }
		}

		/// <summary>
		/// Raises the OnProgress event
		/// </summary>
		/// <param name="read">Characters read so far</param>
		/// <param name="total">Characters to read</param>
		protected internal virtual void DoOnProgress(int read, int total)
		{
			lock (this)
			{
				if (onProgress != null)
				{
					onProgress(this, new IMAP4ProgressEventArgs(read, total));
				}
			}
		}

		/// <summary>
		/// Parser of the response stream
		/// </summary>
		private ImapResponseParser parser;

		/// <summary>
		/// Progress subscribers
		/// </summary>
		private IMAP4ProgressEventHandler onProgress;
	}
}
