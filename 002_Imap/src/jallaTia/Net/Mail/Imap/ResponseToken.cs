using System;

namespace jallaTia.Net.Mail.Imap
{
	/// <summary>
	/// One parsed response of the server
	/// </summary>
	public class ResponseToken
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ResponseToken(ImapFlagKind kind, int start, int end, string tag, int number, string keyword,
			string code, object data, string text, string message)
		{
			this.kind = kind;
			this.start = start;
			this.end = end;
			this.tag = tag;
			this.number = number;
			this.keyword = keyword;
			this.code = code;
			this.data = data;
			this.text = text;
			this.message = message;
		}

		/// <summary>
		/// Kind of the response
		/// </summary>
		public ImapFlagKind Kind
		{
			get { return kind; }
		}

		/// <summary>
		/// Position in the stream where the response starts
		/// </summary>
		public int Start
		{
			get { return start; }
		}

		/// <summary>
		/// Position in the stream after the response
		/// </summary>
		public int End
		{
			get { return end; }
		}

		/// <summary>
		/// Tag of a tagged response
		/// </summary>
		public string Tag
		{
			get { return tag; }
		}

		/// <summary>
		/// Number of a numbered untagged response, or -1
		/// </summary>
		public int Number
		{
			get { return number; }
		}

		/// <summary>
		/// Keyword of the response, in lower case
		/// </summary>
		public string Keyword
		{
			get { return keyword; }
		}

		/// <summary>
		/// Response code in brackets
		/// </summary>
		public string Code
		{
			get { return code; }
		}

		/// <summary>
		/// Data of the response: the text, or the parsed FETCH or STATUS data
		/// </summary>
		public object Data
		{
			get { return data; }
		}

		/// <summary>
		/// Text after the keyword
		/// </summary>
		public string Text
		{
			get { return text; }
		}

		/// <summary>
		/// Message of the response
		/// </summary>
		public string Message
		{
			get { return message; }
		}

		internal ImapFlagKind kind;
		internal int start;
		internal int end;
		internal string tag;
		internal int number;
		internal string keyword;
		internal string code;
		internal object data;
		internal string text;
		internal string message;
	}

	/// <summary>
	/// One token of a response line: 0 atom, 1 number, 2 string, 3 end of data
	/// </summary>
	internal class Token
	{
		internal Token(int kind, string value)
		{
			this.kind = kind;
			this.value = value;
		}

		internal int Kind
		{
			get { return kind; }
		}

		internal string Value
		{
			get { return value; }
		}

		internal int kind;
		internal string value;
	}
}
