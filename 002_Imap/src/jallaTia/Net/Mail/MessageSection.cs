using System;

namespace jallaTia.Net.Mail
{
	/// <summary>
	/// A section of a message fetched with BODY[section]&lt;offset&gt;
	/// </summary>
	public class MessageSection
	{
		/// <summary>
		/// Section name
		/// </summary>
		public string Name;

		/// <summary>
		/// Offset of the data in the section
		/// </summary>
		public int Offset;

		/// <summary>
		/// Data of the section
		/// </summary>
		public string Data;
	}
}
