using System;

namespace jallaTia.Net.Mail.Imap
{
	/// <summary>
	/// Client event args that are passed when a message has been expunged from
	/// a mailbox/folder.
	/// </summary>
	public class IMAP4ExpungeEventArgs : EventArgs
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="mailbox">Name of the mailbox where a message has been expunged</param>
		/// <param name="messageNumber">Message number of the message that has been expunged</param>
		public IMAP4ExpungeEventArgs(string mailbox, int messageNumber)
		{
			mailboxName = mailbox;
			this.messageNumber = messageNumber;
		}

		/// <summary>
		/// Name of the mailbox where the message has been marked for expunge
		/// </summary>
		public string Mailbox
		{
			get { return mailboxName; }
		}

		/// <summary>
		/// Message number of the message marked for expunge
		/// </summary>
		public int MessageNumber
		{
			get { return messageNumber; }
		}

		/// <summary> 
		/// Mailbox name implementation 
		/// </summary> 
		internal string mailboxName;

		/// <summary> 
		/// Message implementation 
		/// </summary> 
		internal int messageNumber;
	}
}
