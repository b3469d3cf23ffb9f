/*
 * Feeds fixed text to the IMAP response reader and to both character readers, and checks the
 * string helpers, with no network involved. IMAP4 yields one token per line until an EndOfData
 * token, while BufferedScanner and TextScanner are driven through the same ImapReader calls, so
 * they must behave alike.
 */
using System;
using System.Collections.Generic;
using System.IO;
using jallaTia.Net.Mail.Imap;
using Xunit;

public class ImapTests
{
	[Fact]
	public void IMAP4ReadsOneResponsePerLine()
	{
		// Five lines give five tokens of three kinds; keywords come back lowercased and the
		// leading number of an untagged line is parsed into Number.
		IMAP4 imap = new IMAP4(new StringReader("* OK server ready\r\n* 3 EXISTS now\r\n+ ready\r\na1 OK done\r\na2 NO failed\r\n"));
		List<ResponseToken> responses = new List<ResponseToken>();
		ResponseToken response;
		// The loop keeps the final EndOfData token, so six kinds are compared.
		do
		{
			responses.Add(response = imap.ReadResponse());
		}
		while (response.Kind != ImapFlagKind.EndOfData);

		Assert.Equal(new[] { ImapFlagKind.Untagged, ImapFlagKind.Untagged, ImapFlagKind.Continuation, ImapFlagKind.Tagged, ImapFlagKind.Tagged, ImapFlagKind.EndOfData },
			responses.ConvertAll(r => r.Kind).ToArray());
		Assert.Equal("ok", responses[0].Keyword);
		Assert.Equal("server ready", responses[0].Text);
		Assert.Equal(3, responses[1].Number);
		Assert.Equal("exists", responses[1].Keyword);
		Assert.Equal("ready", responses[2].Text);
		Assert.Equal(new[] { "a1", "ok", "done" }, new[] { responses[3].Tag, responses[3].Keyword, responses[3].Text });
		Assert.Equal(new[] { "a2", "no", "failed" }, new[] { responses[4].Tag, responses[4].Keyword, responses[4].Text });
		// Start and End positions must advance line by line without overlapping.
		for (int i = 1; i < 5; i++)
			Assert.True(responses[i].Start >= responses[i - 1].End && responses[i].End > responses[i].Start);
	}

	[Fact]
	public void ScannersReadAcrossTheBufferAndUnread()
	{
		// With ChunkSize 3 the reads cross chunk boundaries after c and f; UnGet after reading d
		// steps back one, so d is read twice, abcd then defg, ending at Pos 7.
		BufferedScanner buffered = new BufferedScanner(new StringReader("abcdefg")) { ChunkSize = 3 };
		TextScanner text = new TextScanner("abcdefg");
		foreach (ImapReader reader in new ImapReader[] { buffered, text })
		{
			string read = "";
			for (int i = 0; i < 4; i++)
				read += reader.GetNext();
			reader.UnGet();
			Assert.Equal('d', reader.Peek());
			while (!reader.Eof())
				read += reader.GetNext();
			Assert.Equal("abcddefg", read);
			Assert.Equal(7, reader.Pos);
			// At end of input both GetNext and Peek throw a plain Exception with this message.
			Assert.Equal("Premature end of stream", Assert.Throws<Exception>(() => reader.GetNext()).Message);
			Assert.Equal("Premature end of stream", Assert.Throws<Exception>(() => reader.Peek()).Message);
		}
		Assert.Equal("Cannot unread character", Assert.Throws<Exception>(() => new TextScanner("x").UnGet()).Message);
		Assert.Throws<ArgumentNullException>(() => new BufferedScanner(null));
	}

	[Fact]
	public void CharacterSetHelpers()
	{
		Assert.Equal("a" + StringDecoder.ᐁ("\u0006") + "\"b", CharacterSets.EscapeChars("a\"b", "\""));
		Assert.Equal(string.Empty, CharacterSets.EscapeChars(null, "\""));
		// A lone trailing backslash is dropped and an escaped quote becomes a bare quote.
		Assert.Equal("a\"b", CharacterSets.UnescapeBackslashes("a\\\"b\\"));
		Assert.Equal("a\\b", CharacterSets.UnescapeBackslashes("a\\\\b"));
		Assert.False(CharacterSets.HasCharsOutside("123", CharacterSets.Digits));
		Assert.True(CharacterSets.HasCharsOutside("12a", CharacterSets.Digits));
		Assert.False(CharacterSets.HasCharsOutside(null, CharacterSets.Digits));
		Assert.Equal("hllo", CharacterSets.RemoveChars("hello", "e"));
		// Null text yields an empty string, while a null set of characters leaves the text
		// unchanged.
		Assert.Equal("hello", CharacterSets.RemoveChars("hello", null));
		Assert.Equal(string.Empty, CharacterSets.RemoveChars(null, "e"));
	}
}
