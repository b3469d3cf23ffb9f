using System;

namespace jallaTia.Net.Mail.Imap
{
	/// <summary>
	/// This exception is thrown when the IMAP4 client is forced to close the connection to the IMAP4 server. The typical reason for this
	/// exception is that the IMAP4 server is taking too long to prepare and send back its reply. In such case
	/// retrying the operation could be enough as the IMAP4 server is probably busy and a retry could see the IMAP4
	/// server sending an immediate reply.
	/// </summary>
	/// <remarks>
	/// IMAP4 allows a client to access and manipulate electronic mail messages on a server. IMAP4 permits manipulation of 
	/// remote message folders, called mailboxes, in a way that is functionally equivalent to local mailboxes. IMAP4 also provides the ability for a client to 
    /// access some parts of individual messages. Additional operations allow for mailbox management (creation, deletion, renaming).
	/// IMAP4 supports basic message access functions available in POP.
    /// </remarks>
	public class IMAP4DisconnectionException : IMAP4Exception
	{
		/// <summary>
		/// Initializes a new instance of the IMAP4DisconnectionException class as blank.
		/// </summary>
		public IMAP4DisconnectionException() : base(){}

		/// <summary>
		/// Initializes a new instance of the IMAP4DisconnectionException class with a detailed error message.
		/// </summary>
		/// <param name="message">The error message.</param>
		public IMAP4DisconnectionException(string message) : base(message){}

		/// <summary>
		/// Initializes a new instance of the IMAP4DisconnectionException class with a detailed error message and
		/// an inner exception.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		public IMAP4DisconnectionException(string message,Exception innerException) : base(message,innerException){}
	}
}
