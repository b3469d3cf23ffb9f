using System;

namespace jallaTia.Net.Mail.Imap
{
	/// <summary>
	/// Authentication mechanisms of an IMAP4 server
	/// </summary>
	[Flags]
	public enum IMAP4AuthenticationMode
	{
		/// <summary>
		/// LOGIN command with user name and password
		/// </summary>
		Login = 1,

		/// <summary>
		/// AUTHENTICATE PLAIN
		/// </summary>
		Plain = 2,

		/// <summary>
		/// AUTHENTICATE CRAM-MD5
		/// </summary>
		CramMD5 = 4
	}

	/// <summary>
	/// Status of a server response (rfc3501 7.1)
	/// </summary>
	public enum IMAP4StatusResponse
	{
		/// <summary>
		/// OK
		/// </summary>
		Ok,

		/// <summary>
		/// NO
		/// </summary>
		No,

		/// <summary>
		/// BAD
		/// </summary>
		Bad,

		/// <summary>
		/// PREAUTH
		/// </summary>
		Preauth,

		/// <summary>
		/// BYE
		/// </summary>
		Bye
	}

	/// <summary>
	/// Kind of a server response
	/// </summary>
	public enum ImapFlagKind
	{
		Continuation,
		Untagged,
		Exists,
		Recent,
		Expunge,
		Search,
		Fetch,
		UntaggedOk,
		UntaggedNo,
		UntaggedBad,
		Preauth,
		Bye,
		Capability,
		List,
		Lsub,
		Flags,
		Sort,
		Acl,
		MyRights,
		Status,
		Tagged,
		TaggedOk,
		TaggedNo,
		TaggedBad,
		EndOfData
	}
}
