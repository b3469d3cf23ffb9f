using System;
using System.Globalization;

namespace jallaTia.Net.Mail.Utils
{
	/// <summary>
	/// Helpers shared by the mail protocols
	/// </summary>
	internal sealed class MailUtils
	{
		/// <summary>
		/// Culture protocol keywords are compared in
		/// </summary>
		internal static readonly CultureInfo EnglishCulture = new CultureInfo("en-US");

		private MailUtils()
		{
		}
	}
}
