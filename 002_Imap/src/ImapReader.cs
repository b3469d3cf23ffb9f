/// <summary>
/// Character source the IMAP4 response parser reads through.
/// </summary>
internal interface ImapReader
{
	/// <summary>
	/// Current position in the input
	/// </summary>
	int Pos { get; }

	/// <summary>
	/// Determines whether the end of the input has been reached.
	/// </summary>
	bool Eof();

	/// <summary>
	/// Returns the next character and advances the position.
	/// </summary>
	char GetNext();

	/// <summary>
	/// Returns the next character without advancing the position.
	/// </summary>
	char Peek();

	/// <summary>
	/// Unreads the last character.
	/// </summary>
	void UnGet();
}

/// <summary>
/// Stand-in for the decoder of the library's hidden strings: it hands its argument back
/// unchanged, so the encoded literals stay as they are.
/// </summary>
internal static class StringDecoder
{
	internal static string ᐁ(string value)
	{
		return value;
	}
}
