using System;
using System.IO;
using System.Text;

/// <summary>
/// A utility class for efficient string handling.
/// </summary>
internal class TextScanner : ImapReader
{
	/// <summary>
	/// Input text
	/// </summary>
	internal string text = string.Empty;

	/// <summary>
	/// Current position in the input text
	/// </summary>
	internal int position = 0;

	/// <summary>
	/// Initializes a new instance of the TextScanner class.
	/// </summary>
	/// <param name="input"></param>
	public TextScanner(string input)
	{
		if (input != null) text = input;
	}

	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="stream">Input byte stream that is converted in a string</param>
	public TextScanner(Stream stream)
	{
		if (stream != null)
		{
			StreamReader r = new StreamReader(stream);
			text = r.ReadToEnd();
		}
	}

	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="reader">TextReader</param>
	public TextScanner(TextReader reader)
	{
		if (reader != null) text = reader.ReadToEnd();
	}

	/// <summary>
	/// Current position in output stream
	/// </summary>
	public int Pos
	{
		get { return position; }
	}

	/// <summary>
	/// Number of characters available in output stream
	/// </summary>
	public int Length
	{
		get { return text.Length; }
	}

	/// <summary>
	/// Returns the next character in the stream and advances the stream position.
	/// </summary>
	/// <returns>Next character</returns>
	public char GetNext()
	{
		if (Eof()) throw new Exception("Premature end of stream");
		return (text[position++]);
	}

	/// <summary>
	/// Returns the next character in the stream, without advancing the stream position.
	/// </summary>
	/// <returns>Next character</returns>
	public char Peek()
	{
		if (Eof()) throw new Exception("Premature end of stream");
		return (text[position]);
	}

	/// <summary>
	/// Unread a character.
	/// </summary>
	public void UnGet()
	{
		if (--position < 0) throw new Exception("Cannot unread character");
		return;
	}

	/// <summary>
	/// Determines wheater the end of the output stream has been reached.
	/// </summary>
	/// <returns>true if output stream does not have more characters available; otherwise, false</returns>
	public bool Eof()
	{
		return position >= text.Length;
	}

	/// <summary>
	/// Internal implementaion for checking if the input has a folding whitespace operator.
	/// </summary>
	/// <returns>true if string has folding whitespace; otherwise, false</returns>
	internal bool IsFoldingWhiteSpaceAhead()
	{
		if (position + 3 <= text.Length)
		{
			if (text.IndexOf(StringDecoder.ᐁ("WPz"), position, 3) >= 0)
				return true;
			if (text.IndexOf(StringDecoder.ᐁ("WPS"), position, 3) >= 0)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Removes a folding whitespace character sequence from the input
	/// </summary>
	/// <returns>true or false depending on wheather the sequence could be removed or not</returns>
	public bool RemoveFoldingWhiteSpace()
	{
		if (IsFoldingWhiteSpaceAhead())
		{
			position += 3;
			return true;
		}
		return false;
	}
}

/// <summary>
/// Utility class for fast string manipulation
/// </summary>
internal class BufferedScanner : ImapReader
{
	/// <summary>
	/// Underlying reader
	/// </summary>
	internal TextReader reader;

	/// <summary>
	/// Characters read so far
	/// </summary>
	internal string buffer = string.Empty;

	/// <summary>
	/// Current position in the buffer
	/// </summary>
	internal int position = 0;

	/// <summary>
	/// Number of characters read at once
	/// </summary>
	internal int bufferSize = 4096;

	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="reader"></param>
	public BufferedScanner(TextReader reader)
	{
		if (reader == null) throw new ArgumentNullException(StringDecoder.ᐁ("(?;>?("));
		this.reader = reader;
	}

	/// <summary>
	/// Current position in output stream
	/// </summary>
	public int Pos
	{
		get { return position; }
	}

	/// <summary>
	/// Returns the current length of the output stream.
	/// </summary>
	/// <remarks>
	/// Remarks: As we are working on a stream the length is variable, and accurate
	/// only until the next Eof() call.
	/// </remarks>
	public int Length
	{
		get { return buffer.Length; }
	}

	/// <summary>
	/// Reads n-bytes (as configured) from the underlying StreamReader and appends the data
	/// to the end of the output stream.
	/// </summary>
	private int ReadNextBuffer()
	{
		char[] buf = new char[bufferSize];
		int nReadBytes = reader.Read(buf, 0, bufferSize);
		if (nReadBytes > 0)
		{
			StringBuilder sb = new StringBuilder(buffer.Length + bufferSize*2);
			sb.Append(buffer);
			sb.Append(buf, 0, nReadBytes);
			buffer = sb.ToString();
		}
		return nReadBytes;
	}

	/// <summary>
	/// Truncate the output stream
	/// </summary>
	public void Reset()
	{
		buffer = string.Empty;
		position = 0;
	}

	/// <summary>
	/// Returns the next character in the stream and advances the stream position.
	/// </summary>
	/// <returns>Next character</returns>
	public char GetNext()
	{
		if (Eof()) throw new Exception("Premature end of stream");
		return (buffer[position++]);
	}

	/// <summary>
	/// Returns the next character in the stream, without advancing the stream position.
	/// </summary>
	/// <returns>Next character</returns>
	public char Peek()
	{
		if (Eof()) throw new Exception("Premature end of stream");
		return (buffer[position]);
	}

	/// <summary>
	/// Unread a character.
	/// </summary>
	public void UnGet()
	{
		if (--position < 0) throw new Exception("Cannot unread character");
		return;
	}

	/// <summary>
	/// Determines wheater the end of the output stream has been reached.
	/// </summary>
	/// <returns>true if output stream does not have more characters available; otherwise, false</returns>
	/// <remarks>
	/// Remarks: When the end of the buffered data is reached, the next chunk is read
	/// from the underlying reader.
	/// </remarks>
	public bool Eof()
	{
		if (position >= buffer.Length)
		{
			ReadNextBuffer();

			if (position >= buffer.Length)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Internal implementaion for checking if the input has a folding whitespace operator.
	/// </summary>
	/// <returns>true if string has folding whitespace; otherwise, false</returns>
	internal bool IsFoldingWhiteSpaceAhead()
	{
		while (position + 3 > buffer.Length && ReadNextBuffer() > 0)
		{
		}
		if (position + 3 <= buffer.Length)
		{
			if (buffer.IndexOf(StringDecoder.ᐁ("WPz"), position, 3) >= 0)
				return true;
			if (buffer.IndexOf(StringDecoder.ᐁ("WPS"), position, 3) >= 0)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Removes a folding whitespace character sequence from the input
	/// </summary>
	/// <returns>true or false depending on wheather the sequence could be removed or not</returns>
	public bool RemoveFoldingWhiteSpace()
	{
		if (IsFoldingWhiteSpaceAhead())
		{
			position += 3;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Chunk size (in bytes) of the underlying buffer
	/// </summary>
	public int ChunkSize
	{
		get { return bufferSize; }
		set { bufferSize = value; }
	}
}

/// <summary>
/// IMAP4 character set definitions
/// </summary>
internal class CharacterSets
{
	/// <summary>
	/// Characters: A-Z, a-z
	/// </summary>
	public static readonly string Letters = RangesToString(new CharRange(65, 90), new CharRange(97, 122));

	/// <summary>
	/// Characters: 0-9
	/// </summary>
	public static readonly string Digits = RangesToString(new CharRange(48, 57));

	/// <summary>
	/// Character range: 01-08,0B-0C,0E-1F,7F
	/// </summary>
	public static readonly string Ctl = RangesToString(new CharRange(1, 8), 11, 12, new CharRange(14, 31), 127);

	/// <summary>
	/// Character range: 01-09,0B-0C,0E-7F and further characters
	/// </summary>
	public static readonly string TextCtl = RangesToString(new CharRange(1, 9), 11, 12, new CharRange(14, 127),
		StringDecoder.ᐁ("WP"));

	/// <summary>
	/// Space
	/// </summary>
	public static readonly string EmptyString = " ";

	/// <summary>
	/// Control characters and the ranges 20-27, 2A-5B, 5D-7E
	/// </summary>
	public static readonly string AtomChars = RangesToString(
		Ctl,
		new CharRange(32, 39),
		new CharRange(42, 91),
		new CharRange(93, 126)
		);

	/// <summary>
	/// Letters, digits and further special characters
	/// </summary>
	public static readonly string AstringChars = RangesToString(
		Letters,
		Digits,
		StringDecoder.ᐁ("{y~\u007F|}pqwuge\u0004\u0005:!&'$")
		);

	/// <summary>
	/// Control characters, the ranges 0E-7F, 00-09, 0B-0C and further characters
	/// </summary>
	public static readonly string QuotedSpecials = RangesToString(
		Ctl,
		new CharRange(14, 127),
		StringDecoder.ᐁ("WP"), new CharRange(0, 9), 11, 12
		);

	/// <summary>
	/// Control characters and the ranges 21, 23-5B, 5D-7E
	/// </summary>
	public static readonly string NonAtomChars = RangesToString(
		Ctl,
		33,
		new CharRange(35, 91),
		new CharRange(93, 126)
		);

	/// <summary>
	/// NonAtomChars and further characters
	/// </summary>
	public static readonly string ExtendedAtomSpecials = RangesToString(
		NonAtomChars,
		StringDecoder.ᐁ("\u0006xz")
		);

	/// <summary>
	/// Letters, digits, further special characters and DEL
	/// </summary>
	public static readonly string ResponseSpecials = RangesToString(
		Letters,
		Digits,
		StringDecoder.ᐁ("{y~|}qvwtu`afgde\u001A\u0001\u0004\u0005:&$"), 127 // DEL
		);

	/// <summary>
	/// Character range: 20-25, 27-7E
	/// </summary>
	public static readonly string PrintableChars = RangesToString(
		new CharRange(32, 37), new CharRange(39, 126)
		);

	/// <summary>
	/// Letters, digits and further characters
	/// </summary>
	public static readonly string UnreservedChars = RangesToString(
		Letters,
		Digits,
		StringDecoder.ᐁ("qv")
		);

	/// <summary>
	/// Creates a character set from a list of ASCII ranges and/or characters.
	/// This is easier to manage than manual checking if a character is a member of a set.
	/// </summary>
	/// <param name="set">Characters set</param>
	/// <returns>Character set as string</returns>
	private static string RangesToString(params object[] set)
	{
		StringBuilder sb = new StringBuilder();

		for (int i = 0; i < set.Length; i++)
		{
			if (set[i] is CharRange)
			{
				CharRange r = (CharRange) set[i];
				for (int j = r.Start; j <= r.End; j++)
				{
					sb.Append(Convert.ToChar(j));
				}
			}
			else if (set[i] is int)
			{
				sb.Append(Convert.ToChar(set[i]));
			}
			else
				sb.Append(set[i]);
		}
		return sb.ToString();
	}

	/// <summary>
	/// Prefixes every character of a string that is contained in a given set
	/// with an escape sequence
	/// </summary>
	/// <param name="szString">String to escape</param>
	/// <param name="szEscapedChars">Characters that are to be escaped</param>
	/// <returns>Escaped string</returns>
	internal static string EscapeChars(string szString, string szEscapedChars)
	{
		if (szString == null)
		{
			return string.Empty;
		}

		StringBuilder sb = new StringBuilder();

		for (int i = 0; i < szString.Length; i++)
		{
			if (szEscapedChars.IndexOf(szString[i]) >= 0)
				sb.Append(StringDecoder.ᐁ("\u0006") + szString[i]);
			else
				sb.Append(szString[i]);
		}
		return sb.ToString();
	}

	/// <summary>
	/// Removes the quote character (\) from a string
	/// </summary>
	/// <param name="szQuotedString">Quoted string</param>
	/// <returns>Unquoted string</returns>
	internal static string UnescapeBackslashes(string szQuotedString)
	{
		if (szQuotedString == null || szQuotedString.Length == 0)
		{
			return string.Empty;
		}

		StringBuilder sb = new StringBuilder(szQuotedString.Length);

		for (int i = 0; i < szQuotedString.Length; i++)
		{
			char c = szQuotedString[i];

			// always check the character to the right and remove
			// the escape char
			if (c == '\\')
			{
				// make sure we can check for one more char
				if (++i < szQuotedString.Length)
					sb.Append(szQuotedString[i]);
			}
			else
				sb.Append(c);
		}
		return sb.ToString();
	}

	/// <summary>
	/// Determines if string contains only characters from a specified set
	/// </summary>
	/// <param name="szStringToParse">String with chars to parse</param>
	/// <param name="szCharset">Charset as string</param>
	/// <returns>false if all chars match the parse set; otherwise, true</returns>
	public static bool HasCharsOutside(string szStringToParse, string szCharset)
	{
		szStringToParse += string.Empty;
		szCharset += string.Empty;

		for (int i = 0; i < szStringToParse.Length; i++)
		{
			if (szCharset.IndexOf(szStringToParse[i]) < 0)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Deletes all characters in a string specified in the delimiter set
	/// </summary>
	/// <param name="szString">String on which to operate</param>
	/// <param name="szDelSet">Delimiter chars</param>
	/// <returns>New string</returns>
	public static string RemoveChars(string szString, string szDelSet)
	{
		if (szString == null || szString.Length == 0)
		{
			return string.Empty;
		}

		if (szDelSet == null || szDelSet.Length == 0)
		{
			return szString;
		}

		for (int i = 0; i < szDelSet.Length; i++)
		{
			szString = szString.Replace(szDelSet.Substring(i, 1), string.Empty);
		}
		return szString;
	}

	/// <summary>
	/// Inclusive range of character codes
	/// </summary>
	internal struct CharRange
	{
		/// <summary>
		/// First character code
		/// </summary>
		internal int Start;

		/// <summary>
		/// Last character code
		/// </summary>
		internal int End;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="start">First character code</param>
		/// <param name="end">Last character code</param>
		internal CharRange(int start, int end)
		{
			Start = start;
			End = end;
		}
	}
}
