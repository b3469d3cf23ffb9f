using System;

namespace jallaTia.Net.Mail.Imap
{
	/// <summary>
	/// Represents the base exception for IMAP4/IMAP4 exceptions thrown when reading email messages from an IMAP4/IMAP4 server using
	/// the jallaTia IMAP4/IMAP4 client.
	/// </summary>
	/// <remarks>
	/// IMAP4 allows a client to access and manipulate electronic mail messages on a server. IMAP4 permits manipulation of 
	/// remote message folders, called mailboxes, in a way that is functionally equivalent to local mailboxes. IMAP4 also provides the ability for a client to 
    /// access some parts of individual messages. Additional operations allow for mailbox management (creation, deletion, renaming).
	/// IMAP4 supports basic message access functions available in POP.
    /// </remarks>
	public class IMAP4Exception : Exception
	{
		/// <summary>
		/// Initializes a new instance of the IMAP4Exception class as blank.
		/// </summary>
		public IMAP4Exception() : base(){}

		/// <summary>
		/// Initializes a new instance of the IMAP4Exception class with a detailed error message.
		/// </summary>
		/// <param name="message">The error message.</param>
		public IMAP4Exception(string message) : base(message){}

		/// <summary>
		/// Initializes a new instance of the IMAP4Exception class with a detailed error message and
		/// an inner exception.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
		public IMAP4Exception(string message,Exception innerException) : base(message,innerException){}
	}
}
