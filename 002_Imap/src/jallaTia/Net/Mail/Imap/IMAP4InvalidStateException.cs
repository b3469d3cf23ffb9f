using System;

namespace jallaTia.Net.Mail.Imap
{
	/// <summary>
	/// This exception is thrown when the IMAP client connects to an IMAP4/IMAP4 server that is not
	/// in the AUTHENTICATED state. A good example would be if the IMAP client only needed to read mail
	/// from the server but before reading a message from the server it performs an IMAP4/IMAP4 MAIL command
	/// that changes the server state.
	/// </summary>
	/// <remarks>
	/// IMAP4 allows a client to access and manipulate electronic mail messages on a server. IMAP4 permits manipulation of 
	/// remote message folders, called mailboxes, in a way that is functionally equivalent to local mailboxes. IMAP4 also provides the ability for a client to 
    /// access some parts of individual messages. Additional operations allow for mailbox management (creation, deletion, renaming).
	/// IMAP4 supports basic message access functions available in POP.
    /// </remarks>
	public class IMAP4InvalidStateException : IMAP4Exception
	{
		/// <summary>
		/// Initializes a new instance of the IMAP4InvalidStateException class as blank.
		/// </summary>
		public IMAP4InvalidStateException() : base(){}

		/// <summary>
		/// Initializes a new instance of the IMAP4InvalidStateException class with a detailed error message.
		/// </summary>
		/// <param name="message">The error message.</param>
		public IMAP4InvalidStateException(string message) : base(message){}

		/// <summary>
		/// Initializes a new instance of the IMAP4InvalidStateException class with a detailed error message and
		/// an inner exception.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		public IMAP4InvalidStateException(string message,Exception innerException) : base(message,innerException){}
	}
}
