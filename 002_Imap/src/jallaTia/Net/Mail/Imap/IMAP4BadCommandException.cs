using System;

namespace jallaTia.Net.Mail.Imap
{
	/// <summary>
	/// This exception is thrown if the IMAP server receives an unknown or badly formatted command from the client.
	///	It means that there could be a problem with the jallaTia IMAP4/IMAP4 client because it uses commands in the standard
	/// IMAP4/IMAP4 format. This exception though can be thrown if another IMAP4/IMAP4 client sends unrecognized commands.
	/// </summary>
	/// <remarks>
	/// IMAP4 allows a client to access and manipulate electronic mail messages on a server. IMAP4 permits manipulation of 
	/// remote message folders, called mailboxes, in a way that is functionally equivalent to local mailboxes. IMAP4 also provides the ability for a client to 
    /// access some parts of individual messages. Additional operations allow for mailbox management (creation, deletion, renaming).
	/// IMAP4 supports basic message access functions available in POP.
    /// </remarks>
	public class IMAP4BadCommandException : IMAP4Exception
	{
		/// <summary>
		/// Initializes a new instance of the IMAP4BadCommandException class as blank.
		/// </summary>
		public IMAP4BadCommandException() : base(){}

		/// <summary>
		/// Initializes a new instance of the IMAP4BadCommandException class with a detailed error message.
		/// </summary>
		/// <param name="message">The error message.</param>
		public IMAP4BadCommandException(string message) : base(message){}

		/// <summary>
		/// Initializes a new instance of the IMAP4BadCommandException class with a detailed error message and
		/// an inner exception.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		public IMAP4BadCommandException(string message,Exception innerException) : base(message,innerException){}
	}
}
