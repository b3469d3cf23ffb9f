using System;

namespace jallaTia.Net.Mail.Imap
{
	/// <summary>
	/// This exception is thrown if the IMAP4/IMAP4 server does not accept the credentials provided (Username and Password)
	/// by the jallaTia IMAP4/IMAP4 client.
	/// </summary>
	/// <remarks>
	/// IMAP4 allows a client to access and manipulate electronic mail messages on a server. IMAP4 permits manipulation of 
	/// remote message folders, called mailboxes, in a way that is functionally equivalent to local mailboxes. IMAP4 also provides the ability for a client to 
    /// access some parts of individual messages. Additional operations allow for mailbox management (creation, deletion, renaming).
	/// IMAP4 supports basic message access functions available in POP.
    /// </remarks>
	public class IMAP4LoginException : IMAP4Exception
	{
		/// <summary>
		/// Initializes a new instance of the IMAP4LoginException class as blank.
		/// </summary>
		public IMAP4LoginException() : base(){}

		/// <summary>
		/// Initializes a new instance of the IMAP4LoginException class with a detailed error message.
		/// </summary>
		/// <param name="message">The error message.</param>
		public IMAP4LoginException(string message) : base(message){}

		/// <summary>
		/// Initializes a new instance of the IMAP4LoginException class with a detailed error message and
		/// an inner exception.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		public IMAP4LoginException(string message,Exception innerException) : base(message,innerException){}
	}
}
