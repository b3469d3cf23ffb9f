using System;
using System.Collections;

namespace jallaTia.Net.Mail.Imap.Utils
{
	/// <summary>
	/// Helpers of the IMAP4 parser
	/// </summary>
	internal sealed class ImapUtils
	{
		/// <summary>
		/// Hash codes of keys without regard to case
		/// </summary>
		internal static readonly IHashCodeProvider HashProvider = CaseInsensitiveHashCodeProvider.DefaultInvariant;

		/// <summary>
		/// Compares keys without regard to case
		/// </summary>
		internal static readonly IComparer KeyComparer = CaseInsensitiveComparer.DefaultInvariant;

		private ImapUtils()
		{
		}
	}
}
