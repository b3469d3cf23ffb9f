/*
 * Parses IMAP-style server response text into ResponseToken objects, reading from an ImapReader
 * cursor that every method here shares. NextResponse is the entry point. It sorts a response by
 * its first character ('+', '*', or anything else read as a tag) and reads an optional number, a
 * keyword, an optional bracketed code and the rest of the line. For two kinds of response it goes
 * down into recursive readers for parenthesized data: fetch items, body structures, envelopes,
 * address lists and status counters. Expect, ExpectAny and ExpectNil skip whitespace and peek, and
 * consume only when asked, so a caller tests the next character and then calls the reader that
 * consumes it. ReadResponseLine is a separate tokenizer that returns one categorized Token per
 * call, and ReadChars reports read progress through the IMAP4 instance.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Specialized;

using jallaTia.Net.Mail;
using jallaTia.Net.Mail.Imap;
using jallaTia.Net.Mail.Imap.Utils;
using jallaTia.Net.Mail.Utils;

/// <summary>
/// Holds no parse state of its own beyond the reader position, so each call continues exactly where
/// the previous one stopped.
/// </summary>
internal class ImapResponseParser {
    /// <summary>
    /// Shared cursor that every helper advances; reading the same input in a different call order
    /// gives different results.
    /// </summary>
    private ImapReader reader;

    /// <summary>
    /// Used in the code shown only by ReadChars, to report progress.
    /// </summary>
    private IMAP4 imap;

    /// <summary>
    /// Parses directly from an existing reader, leaving its current position as it is.
    /// </summary>
    public ImapResponseParser(ImapReader reader, IMAP4 imap) {
        this.reader = reader;
        this.imap = imap;
    }

    /// <summary>
    /// Wraps an in-memory response in a TextScanner, so the same parsing code runs over a string.
    /// </summary>
    public ImapResponseParser(string value, IMAP4 imap) {
        reader = new TextScanner(value);
        this.imap = imap;
    }

    /// <summary>
    /// Reads exactly one response. Each branch inside the loop returns, so the loop body runs at
    /// most once and the loop acts as an end-of-input check. On empty or exhausted input it returns
    /// an EndOfData token with positions 0 and null data.
    /// </summary>
    public ResponseToken NextResponse() {
        string text;
        string message;
        int start;

        // Reset again before each optional bracket read, so a code from one branch never leaks
        // into another.
        string code = StringDecoder.ᐁ("");

        while (!reader.Eof()) {
            // Expect skips leading whitespace and consumes the '+' only when it is the next
            // character.
            if (this.Expect('+', false, true)) {
                // Recorded after the '+', so the token's span starts at the continuation text.
                start = reader.Pos;
                text = ReadLine().TrimStart();
                return new ResponseToken(ImapFlagKind.Continuation, start, reader.Pos, StringDecoder.ᐁ(""), -1, StringDecoder.ᐁ("q"), StringDecoder.ᐁ(""), text, text, StringDecoder.ᐁ("q") + text);
            }

            // Untagged response. The '*' is consumed here, and the parsing below depends on
            // whether a number or a keyword comes next.
            if (this.Expect('*', false, true)) {
                //<*>
                start = reader.Pos; //before type!


                // ExpectAny only peeks here, so ReadDigits still sees the first digit. A number
                // too large for int makes int.Parse throw OverflowException.
                if (this.ExpectAny(CharacterSets.Digits, false, false)) {
                    //num<num>
                    int number = int.Parse(this.ReadDigits());
                    // The first keyword character is taken with GetNext and passed into ReadAtom,
                    // and the keyword is lowercased with a fixed culture so the comparisons below
                    // are case-insensitive.
                    if (this.ExpectAny(CharacterSets.ResponseSpecials, false, false)) {
                        ImapFlagKind kind = ImapFlagKind.Untagged;
                        // The same lowercasing gives the same result whatever the machine's
                        // current culture is.
                        string keyword = this.ReadAtom(reader.GetNext()).ToLower(MailUtils.EnglishCulture);

                        // Each comparison in this chain only picks the kind. A keyword that
                        // matches none of them keeps Untagged and takes the generic path below.
                        if (keyword == StringDecoder.ᐁ("?\"3).)")) {
                            kind = ImapFlagKind.Exists;
                        } else if (keyword == StringDecoder.ᐁ("(?9?4.")) {
                            kind = ImapFlagKind.Recent;
                        } else if (keyword == StringDecoder.ᐁ("?\"*/4=?")) {
                            kind = ImapFlagKind.Expunge;
                        } else if (keyword == StringDecoder.ᐁ(")?;(92")) {
                            kind = ImapFlagKind.Search;
                        } else if (keyword == StringDecoder.ᐁ("<?.92")) {
                            // The fetch branch reads an optional code, then a parenthesized item
                            // list, and then returns early with a hashtable instead of the text.
                            code = StringDecoder.ᐁ("");
                            if (this.Expect('[', false, true)) {
                                code = this.ReadUntil(']', false);
                            }
                            // ReadFetchData stops at the list's closing ')'. ReadLine then
                            // consumes whatever is left on the line, including the line break.
                            Hashtable fetchData = ReadFetchData();
              
                            // The leading number is also stored inside the fetch table, so a
                            // consumer holding only the table still has it.
                            fetchData[StringDecoder.ᐁ("")] = number;
                            text = ReadLine().TrimStart();
                            // The message is formatted two ways, with or without the bracketed
                            // code.
                            if (code.Length > 0) {
                                message = string.Format(StringDecoder.ᐁ("") ,number, keyword, code, text);
                            } else {
                                message = string.Format(StringDecoder.ᐁ("") , number, keyword, text);
                            }
                            // The kind is always Fetch here, and fetchData takes the data slot
                            // that other tokens fill with text.
                            return new ResponseToken(ImapFlagKind.Fetch, start, reader.Pos, StringDecoder.ᐁ("p"), number, keyword, code, fetchData, text, message);
                        }
                        // Generic numbered path. ReadUntil consumes the ']' but leaves it out of
                        // code.
                        code = StringDecoder.ᐁ("");
                        if (this.Expect('[', false, true)) {
                            code = this.ReadUntil(']', false);
                        }

                        // TrimStart drops the whitespace between the keyword or code and the free
                        // text.
                        text = ReadLine().TrimStart();

                        if (code.Length > 0) {
                            message = string.Format(StringDecoder.ᐁ(""), number, keyword, code, text);
                        } else {
                            message = string.Format(StringDecoder.ᐁ(""), number, keyword, text);
                        }

                        return new ResponseToken(kind, start, reader.Pos, StringDecoder.ᐁ("p"), number, keyword, code, text, text, message);
                    }


                    // A number followed by something that cannot start a keyword: the whole
                    // remainder becomes text, and the kind is Untagged.
                    text = ReadLine().TrimStart();
                    message = string.Format(StringDecoder.ᐁ(""), number, text);
                    return new ResponseToken(ImapFlagKind.Untagged, start, reader.Pos, StringDecoder.ᐁ("p"), number, text, StringDecoder.ᐁ(""), text, text, message);
                }
                // Untagged response without a number, which starts directly with a keyword.
                if (this.ExpectAny(CharacterSets.ResponseSpecials, false, false)) {
                    //text<text>
                    start = reader.Pos; //position of string

                    ImapFlagKind kind = ImapFlagKind.Untagged;

                    // The keyword is lowercased the same way as above, so one comparison chain
                    // handles every letter case.
                    string keyword = this.ReadAtom(reader.GetNext()).ToLower(MailUtils.EnglishCulture);

                    // Each match only selects the kind. Only the Status match reads structured
                    // data, and unknown keywords stay Untagged.
                    if (keyword == StringDecoder.ᐁ("51")) {
                        kind = ImapFlagKind.UntaggedOk;
                    } else if (keyword == StringDecoder.ᐁ("45")) {
                        kind = ImapFlagKind.UntaggedNo;
                    } else if (keyword == StringDecoder.ᐁ("8;>")) {
                        kind = ImapFlagKind.UntaggedBad;
                    } else if (keyword == StringDecoder.ᐁ("*(?;/.2")) {
                        kind = ImapFlagKind.Preauth;
                    } else if (keyword == StringDecoder.ᐁ("8#?")) {
                        kind = ImapFlagKind.Bye;
                    } else if (keyword == StringDecoder.ᐁ("9;*;8363.#")) {
                        kind = ImapFlagKind.Capability;
                    } else if (keyword == StringDecoder.ᐁ("63).")) {
                        kind = ImapFlagKind.List;
                    } else if (keyword == StringDecoder.ᐁ("6)/8")) {
                        kind = ImapFlagKind.Lsub;
                    } else if (keyword == StringDecoder.ᐁ("<6;=)")) {
                        kind = ImapFlagKind.Flags;
                    } else if (keyword == StringDecoder.ᐁ(")?;(92")) {
                        kind = ImapFlagKind.Search;
                    } else if (keyword == StringDecoder.ᐁ(")5(.")) {
                        kind = ImapFlagKind.Sort;
                    } else if (keyword == StringDecoder.ᐁ(";96")) {
                        kind = ImapFlagKind.Acl;
                    } else if (keyword == StringDecoder.ᐁ("7#(3=2.)")) {
                        kind = ImapFlagKind.MyRights;
                    } else if (keyword == StringDecoder.ᐁ(").;./)")) {
                        kind = ImapFlagKind.Status;

                        code = StringDecoder.ᐁ("");
                        if (this.Expect('[', false, true)) {
                            code = this.ReadUntil(']', false);
                        }
                        // ReadStatusData consumes the name and the parenthesized counters;
                        // ReadLine then takes the rest of the line.
                        Hashtable statusData = ReadStatusData();
                        text = ReadLine().TrimStart();

                        if (code.Length > 0)
                            message = string.Format(StringDecoder.ᐁ(""), keyword, code, text);
                        else
                            message = string.Format(StringDecoder.ᐁ(""), keyword, text);

                        // Status tokens carry -1 as their number because no leading number was
                        // parsed.
                        return new ResponseToken(ImapFlagKind.Status, start, reader.Pos, StringDecoder.ᐁ("p"), -1, keyword, code, statusData, text, message);
                    }
                    // Every non-status keyword goes through here: optional bracketed code, then
                    // the free text up to the line end.
                    code = StringDecoder.ᐁ("");
                    if (this.Expect('[', false, true))
                        code = this.ReadUntil(']', false);

                    text = ReadLine().TrimStart();

                    if (code.Length > 0)
                        message = string.Format(StringDecoder.ᐁ(""), keyword, code, text);
                    else
                        message = string.Format(StringDecoder.ᐁ(""), keyword, text);

                    return new ResponseToken(kind, start, reader.Pos, StringDecoder.ᐁ("p"), -1, keyword, code, text, text, message);
                }

                // A '*' followed by neither a digit nor a keyword character: the remaining line is
                // returned as untagged text.
                text = ReadLine().TrimStart();
                message = string.Format(StringDecoder.ᐁ(""), text);
                return new ResponseToken(ImapFlagKind.Untagged, start, reader.Pos, StringDecoder.ᐁ("p"), -1, text, StringDecoder.ᐁ(""), text, text, message);
            }
            // Any other first character is treated as a tag, and start is taken before the tag.
            start = reader.Pos;

            // ReadTag takes the first character unconditionally, then continues while characters
            // are in ResponseSpecials or are ']'.
            string tag = this.ReadTag(reader.GetNext());
 

            // Tagged responses only distinguish three status keywords; everything else after the
            // tag stays Tagged.
            if (this.ExpectAny(CharacterSets.ResponseSpecials, false, false)) {
                //text<text>
                string keyword = this.ReadAtom(reader.GetNext()).ToLower(MailUtils.EnglishCulture);

                // A keyword that matches none of the three comparisons leaves the kind as the
                // generic Tagged.
                ImapFlagKind kind = ImapFlagKind.Tagged;
                if (keyword == StringDecoder.ᐁ("51")) {
                    kind = ImapFlagKind.TaggedOk;
                } else if (keyword == StringDecoder.ᐁ("45")) {
                    kind = ImapFlagKind.TaggedNo;
                } else if (keyword == StringDecoder.ᐁ("8;>")) {
                    kind = ImapFlagKind.TaggedBad;
                }

                // Same optional bracketed-code handling as the untagged branches, so tagged
                // replies can carry codes too.
                code = StringDecoder.ᐁ("");
                if (this.Expect('[', false, true)) {
                    code = this.ReadUntil(']', false);
                }

                text = ReadLine().TrimStart();

                if (code.Length > 0) {
                    message = string.Format(StringDecoder.ᐁ(""), tag, keyword, code, text);
                } else {
                    message = string.Format(StringDecoder.ᐁ(""), tag, keyword, text);
                }

                // The real tag fills the slot where untagged tokens pass a fixed value.
                return new ResponseToken(kind, start, reader.Pos, tag, -1, keyword, code, text, text, message);
            }

            // A tag followed by no keyword character: the rest of the line is the text.
            text = ReadLine().TrimStart();
            message = string.Format(StringDecoder.ᐁ(""), tag, text);

            return new ResponseToken(ImapFlagKind.Tagged, start, reader.Pos, tag, -1, text, StringDecoder.ᐁ(""), text, text, message);
        }

        // Reached only when the reader was already at end of input on entry.
        return new ResponseToken(ImapFlagKind.EndOfData, 0, 0, StringDecoder.ᐁ(""), -1, StringDecoder.ᐁ(""), StringDecoder.ᐁ(""), null, StringDecoder.ᐁ(""), StringDecoder.ᐁ(""));
    }

    /// <summary>
    /// Returns one token per call, with category 0 for an atom, 1 for a number, 2 for a string
    /// value and 3 at end of input (value null).
    /// </summary>
    public Token ReadResponseLine() {
        while (!reader.Eof()) {
            // SkipWhiteSpace returns true only if it skipped something. Input that is nothing but
            // trailing whitespace therefore ends as category 3, not as an empty atom.
            if (SkipWhiteSpace() && reader.Eof()) {
                break;
            }

            // ExpectAny peeks without consuming, so ReadString still sees the opening character it
            // dispatches on.
            if (this.ExpectAny(StringDecoder.ᐁ("x4\u0014!"), false, false)) {
                return new Token(2, this.ReadString());
            }

            // Reads a run of digits with ReadDigits, then decides from the next character whether
            // it was a number or the start of an atom.
            if (this.ExpectAny(StringDecoder.ᐁ("jkhinolmbc"), false, false)) {
                string atom = this.ReadDigits();

                // A digit run followed by whitespace, a quote or '{' is a standalone number. For
                // example, "123 x" gives Token(1, "123").
                if (!reader.Eof()) {
                    switch (reader.Peek()) {
                        case '\t':
                        case '\n':
                        case '\r':
                        case ' ':
                        case '"':
                        case '{':
                              return new Token(1, atom);
                    }

                    // Anything else glued to the digits joins them into one atom. ReadAtom
                    // consumes that next character unconditionally, so "12x" yields category 0
                    // starting with "12x".
                    return new Token(0, atom + this.ReadAtom());
                }

                // A digit run that ends the input is also a number.
                return new Token(1, atom);
            }

            // No other rule applied, so the next character starts an atom whatever it is.
            return new Token(0, this.ReadAtom());
        }
        // Category 3 with a null value marks end of input.
        return new Token(3, null);
    }
    
    /// <summary>
    /// Reads to the end of the line and consumes the line break without including it. Both CRLF and
    /// a bare LF end a line.
    /// </summary>
    private string ReadLine() {
        StringBuilder stringBuilder = new StringBuilder(64);
        while (!reader.Eof()) {
            char c = reader.GetNext();
            // A CR that is not followed by LF is dropped and reading continues, so "a\rb\n"
            // returns "ab".
            if (c == '\r') {
                if (reader.Eof() || reader.Peek() != '\n') {
                    continue;
                }
                reader.GetNext();
                break;
            }
            // At end of input without a line break, the characters read so far are returned, and
            // an empty line returns "".
            if (c == '\n') {
                break;
            }
            stringBuilder.Append(c);
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Consumes consecutive digits and returns "" when there are none. Callers that pass the result
    /// to int.Parse then get a FormatException.
    /// </summary>
    private string ReadDigits() {
        StringBuilder stringBuilder = new StringBuilder(16);
        while (!reader.Eof()) {
            char c = reader.GetNext();
            if (char.IsDigit(c)) {
                stringBuilder.Append(c);
            } else {
                // UnGet puts the first non-digit back so the next reader starts on it.
                reader.UnGet();
                break;
            }
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// c has already been consumed by the caller. It is kept only when it is a digit; otherwise it
    /// is dropped and lost.
    /// </summary>
    private string ReadDigits(char c) {
        StringBuilder stringBuilder = new StringBuilder(16);

        // For example, after peeking a digit, callers pass reader.GetNext() here, so "42)" returns
        // "42" and leaves ')' next.
        if (char.IsDigit(c)) {
            stringBuilder.Append(c);
        }
        while (!reader.Eof()) {
            char c1 = reader.GetNext();
            if (char.IsDigit(c1)) {
                stringBuilder.Append(c1);
            } else {
                reader.UnGet();
                break;
            }
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Consumes the next character as the atom's first character without checking it.
    /// </summary>
    private string ReadAtom() {
        return this.ReadAtom(reader.GetNext());
    }

    /// <summary>
    /// c is always included, even if it is not in ResponseSpecials. The atom then grows while
    /// characters belong to ResponseSpecials.
    /// </summary>
    private string ReadAtom(char c) {
        StringBuilder stringBuilder = new StringBuilder(16);
        stringBuilder.Append(c);
        while (!reader.Eof()) {
            char c1 = reader.GetNext();
            // The first character outside the set is pushed back, so delimiters such as '(' or ')'
            // stay for the caller if they are outside the set.
            if (CharacterSets.ResponseSpecials.IndexOf(c1) >= 0) {
                stringBuilder.Append(c1);
            } else {
                reader.UnGet();
                break;
            }
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Same scan as ReadAtom, except that ']' is also accepted as part of a tag.
    /// </summary>
    private string ReadTag(char c) {
        StringBuilder stringBuilder = new StringBuilder(16);
        stringBuilder.Append(c);
        while (!reader.Eof()) {
            char c1 = reader.GetNext();
            // The extra ']' test is the only difference from the atom scan.
            if (CharacterSets.ResponseSpecials.IndexOf(c1) >= 0 || c1 == ']') {
                stringBuilder.Append(c1);
            } else {
                reader.UnGet();
                break;
            }
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Advances over whitespace without consuming the first non-whitespace character, and returns
    /// whether anything was skipped.
    /// </summary>
    private bool SkipWhiteSpace() {
        bool flag = false;
        while (!reader.Eof()) {
            char c = reader.Peek();
            // Whitespace characters that appear in the exclusion string are not skipped, so they
            // remain visible to the caller.
            if (StringDecoder.ᐁ("WP").IndexOf(c) < 0 && char.IsWhiteSpace(c)) {
                flag = true;
                reader.GetNext();
            } else {
                break;
            }
        }
        return flag;
    }

    /// <summary>
    /// Skips consecutive '\0' characters and returns whether any were found. It is internal, so it
    /// can be called from outside this class.
    /// </summary>
    internal bool SkipNulChars() {
        bool flag = false;
        while (!reader.Eof()) {
            if (reader.Peek() != 0) {
                break;
            }
            flag = true;
            reader.GetNext();
        }
        return flag;
    }

    /// <summary>
    /// The terminator is always consumed and is included only when include is true. For "abc]def"
    /// with ']' it returns "abc" and leaves "def" next. Without a terminator it returns the rest of
    /// the input.
    /// </summary>
    private string ReadUntil(char terminator, bool include) {
        StringBuilder stringBuilder = new StringBuilder(32);
        while (!reader.Eof()) {
            char c = reader.GetNext();
            // The terminator is compared exactly as it appears, with no escape handling.
            if (c == terminator) {
                if (include) {
                    stringBuilder.Append(c);
                }
                break;
            }
            stringBuilder.Append(c);
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Returns up to count characters, fewer at end of input. A zero or negative count reads
    /// nothing but still reports progress once.
    /// </summary>
    private string ReadChars(int count) {
        // The capacity is clamped to between 0 and 65536, so a huge or negative count never
        // preallocates a large or invalid buffer.
        StringBuilder stringBuilder = new StringBuilder(Math.Min(Math.Max(count, 0), 65536));
        int readed = 0;
        while (!reader.Eof() && readed < count) {
            stringBuilder.Append(reader.GetNext());
            readed++;
            // Progress fires after characters 1, 129, 257 and so on, rather than on every
            // character.
            if (readed % 128 == 1) {
                imap.DoOnProgress(readed, count);
            }
        }
        // The final call always reports the real count read, including a short read.
        imap.DoOnProgress(readed, count);
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Reads one value in literal, quoted or three-character-word form. It throws at end of input
    /// and for any other starting character.
    /// </summary>
    private string ReadString() {
        SkipWhiteSpace();
        if (reader.Eof()) {
            throw new Exception(StringDecoder.ᐁ(""));
        }

        char c = reader.GetNext();
        // Literal form: a length, then the rest of that line, then exactly that many characters.
        // For example, "{5}\r\nhello" returns "hello".
        if (c == '{') {
            this.ExpectAny(StringDecoder.ᐁ("jkhinolmbc"), false, false, StringDecoder.ᐁ(""));
            // ExpectAny here only peeks and never throws, so a missing length makes int.Parse("")
            // throw FormatException.
            int length = int.Parse(this.ReadDigits());
            // ReadLine discards everything after the digits up to and including the line break
            // before the payload is read.
            ReadLine();
            string data = this.ReadChars(length);
            // A short read at end of input is detected by comparing the lengths, and
            // IMAP4ParseException is thrown with both counts.
            if (length != data.Length) {
                throw new IMAP4ParseException(string.Format(StringDecoder.ᐁ(""), data.Length, length));
            }
            return data;
        }
        // The opening quote has been consumed, and ReadQuoted reads up to the closing one.
        if (c == '"') {
            return this.ReadQuoted();
        }
        // A leading n or N is read as a fixed three-character word, compared after lowercasing. A
        // match returns null, and any other word throws.
        if (c == 'n' || c == 'N') {
            // The length check fails when fewer than two characters remain after the first.
            string value = StringDecoder.ᐁ("4") + this.ReadChars(2).ToLower(MailUtils.EnglishCulture);
            if (value.Length != 3) {
                throw new IMAP4ParseException(StringDecoder.ᐁ(""));
            }
            if (value == StringDecoder.ᐁ("436")) {
                return null;
            } else {
                throw new IMAP4ParseException(string.Format(StringDecoder.ᐁ(""), value));
            }
        }
        // The unexpected character is put back before throwing, so the reader still points at it.
        reader.UnGet();
        throw new IMAP4ParseException(string.Format(StringDecoder.ᐁ(""), c));
    }
    
    /// <summary>
    /// Expects the opening quote to be already consumed. It stops at the first unescaped quote,
    /// which it consumes but leaves out.
    /// </summary>
    private string ReadQuoted() {
        StringBuilder stringBuilder = new StringBuilder(64);
        while (!reader.Eof()) {
            char c = reader.GetNext();
            // A backslash makes the next character literal and drops the backslash itself, so
            // a\"b" returns a"b.
            if (c == '\\') {
                if (!reader.Eof()) {
                    stringBuilder.Append(reader.GetNext());
                }
                continue;
            }
            // An unterminated quote returns everything up to end of input.
            if (c == '"') {
                break;
            }
            stringBuilder.Append(c);
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Delegates with a default error text.
    /// </summary>
    private bool Expect(char c, bool required, bool consume) {
        return this.Expect(c, required, consume, StringDecoder.ᐁ(""));
    }

    /// <summary>
    /// Tests whether c is next after whitespace. With required set, a mismatch throws
    /// IMAP4ParseException with c as the format argument.
    /// </summary>
    private bool Expect(char c, bool required, bool consume, string error) {
        // Whitespace is skipped even when the result is false, so a failed check still moves the
        // reader.
        SkipWhiteSpace();
        if (!reader.Eof()) {
            if (reader.Peek() != c) {
                if (required) {
                    // error is used as the format string, so any {0} in it becomes the expected
                    // character.
                    throw new IMAP4ParseException(string.Format(error, c));
                }
                return false;
            }
            // A match returns true whether or not it was consumed; consume only controls whether
            // the reader moves past it.
            if (consume) {
                reader.GetNext();
                return true;
            }
            return true;
        }
        // At end of input, a required character throws with a prefix added to the error text.
        if (required) {
            throw new IMAP4ParseException(string.Format(StringDecoder.ᐁ("") + error, c));
        }
        return false;
    }

    /// <summary>
    /// Delegates with a default error text.
    /// </summary>
    private bool ExpectAny(string chars, bool required, bool consume) {
        return this.ExpectAny(chars, required, consume, StringDecoder.ᐁ(""));
    }

    /// <summary>
    /// Same as Expect, but matches any character of chars.
    /// </summary>
    private bool ExpectAny(string chars, bool required, bool consume, string error) {
        SkipWhiteSpace();
        if (!reader.Eof()) {
            if (chars.IndexOf(reader.Peek()) < 0) {
                if (required) {
                    // The exception type raised here is System.Exception, whereas Expect raises
                    // IMAP4ParseException.
                    throw new Exception(string.Format(error, chars));
                }
                return false;
            }
            if (consume) {
                reader.GetNext();
                return true;
            }
            return true;
        }
        if (required) {
            throw new Exception(string.Format(StringDecoder.ᐁ("") + error, chars));
        }
        return false;
    }

    /// <summary>
    /// Delegates with a default error text.
    /// </summary>
    private bool ExpectNil(bool required, bool consume) {
        return this.ExpectNil(required, consume, StringDecoder.ᐁ(""));
    }

    /// <summary>
    /// Checks for the same three-character word that ReadString turns into null.
    /// </summary>
    private bool ExpectNil(bool required, bool consume, string error) {
        // Only a peek: if the first character is not in the set, nothing beyond whitespace is
        // consumed.
        if (this.ExpectAny(StringDecoder.ᐁ("4\u0014"), required, false)) {
            // This read goes through ReadChars, so it also triggers progress callbacks.
            string word = this.ReadChars(3).ToLower(MailUtils.EnglishCulture);
            if (word != StringDecoder.ᐁ("436")) {
                for (int i = 0; i < word.Length; i++) {
                    // Exactly as many characters are pushed back as were read, which relies on the
                    // reader supporting several UnGet calls in a row.
                    reader.UnGet();
                }

                if (required) {
                    throw new IMAP4ParseException(string.Format(StringDecoder.ᐁ(""), error, word));
                }
                return false;
            }
            // On a match with consume set, the word stays consumed.
            if (consume) {
                return true;
            }
            // On a match without consume, the word is pushed back so the caller can read it again.
            for (int i = 0; i < word.Length; i++) {
                reader.UnGet();
            }

            return true;
        }

        // Reached only when the first character did not match: it throws if required, and returns
        // false otherwise.
        if (required) {
            throw new IMAP4ParseException(error);
        }
        return false;
    }


    /// <summary>
    /// Collects a run of strings, integers and parenthesized groups into one list, stopping at the
    /// first other character.
    /// </summary>
    private ArrayList ReadExtensionData() {
        ArrayList arrayList = new ArrayList();
        while (!reader.Eof()) {
            // String-form values go through ReadString, so the nil word becomes a null entry.
            if (this.ExpectAny(StringDecoder.ᐁ("x!4\u0014"), false, false)) {
                arrayList.Add(this.ReadString());
            } else if (this.ExpectAny(StringDecoder.ᐁ("jkhinolmbc"), false, false)) {
                arrayList.Add(int.Parse(this.ReadDigits()));
            } else if (this.Expect('(', false, true)) {
                while (!reader.Eof()) {
                    if (this.Expect(')', false, true)) {
                        break;
                    }
                    arrayList.Add(this.ReadExtensionData());
                }
            } else {
                // Both outcomes stop the loop; the only effect is that a ')' here is consumed.
                if (!this.Expect(')', false, true)) {
                    break;
                }
                break;
            }
        }
        return arrayList;
    }

    /// <summary>
    /// Expects the caller to have consumed the opening '(', and consumes the matching ')' itself at
    /// the end. Each optional field sets flag, and once a field is missing the later guarded fields
    /// are skipped, so a short structure goes straight to the closing ')'.
    /// </summary>
    private Hashtable ReadBodyStructure() {
        Hashtable hashtable = new Hashtable();
        int index = 0;
        bool flag = false;
        // Only a peek: a '(' here means the structure starts with nested parts.
        if (this.Expect('(', false, false)) {
            // Each part's '(' is consumed before the recursive call, which matches that call's
            // precondition.
            while (this.Expect('(', false, true)) {
                hashtable[string.Format(StringDecoder.ᐁ(""), ++index)] = this.ReadBodyStructure();
                // Rewritten on every part, so the count key ends up holding the number of nested
                // parts. For example, three parts give keys for 1, 2 and 3 and a count of 3.
                hashtable[StringDecoder.ᐁ("")] = index;
            }
            // The nested-parts form stores a fixed type value; the string that follows is read as
            // its subtype.
            hashtable[StringDecoder.ᐁ("7?>3;w.#*?")] = StringDecoder.ᐁ("7/6.3*;(.");
            if (flag = this.ExpectAny(StringDecoder.ᐁ("x!"), false, false, StringDecoder.ᐁ(""))) {
                hashtable[StringDecoder.ᐁ("")] = this.ReadString();
            }
            else {
                hashtable[StringDecoder.ᐁ("")] = StringDecoder.ᐁ("");
            }

            // The parameter list is read as name/value pairs into a NameValueCollection; a nil
            // word instead stores null.
            if (flag = this.Expect('(', false, true)) {
                NameValueCollection nameValueCollection = new NameValueCollection();
                while (!reader.Eof()) {
                    if (this.Expect(')', false, true)) {
                        break;
                    }
                    // Each required ExpectAny only checks the next character and throws if it
                    // cannot start a string; ReadString does the reading.
                    if (this.ExpectAny(StringDecoder.ᐁ("x!"), true, false)) {
                        string paramName = this.ReadString();
                        if (this.ExpectAny(StringDecoder.ᐁ("x!"), true, false)) {
                            string paramValue = this.ReadString();
                            // Setting the indexer replaces the value, so for a repeated parameter
                            // name the last value wins.
                            nameValueCollection[paramName] = paramValue;
                        }
                    }
                }
                hashtable[StringDecoder.ᐁ("")] = nameValueCollection;
            } else if (flag = this.ExpectNil(false, true)) {
                hashtable[StringDecoder.ᐁ("")] = null;
            }
            else {
                flag = false;
            }
        }
        else {
            // Single-part form: a zero is stored under a key, in contrast to the part count of the
            // nested-parts form.
            hashtable[StringDecoder.ᐁ("")] = 0;

            string type = null;
            // Type and subtype are lowercased, so the fixed-value comparisons below ignore case.
            if (flag = this.ExpectAny(StringDecoder.ᐁ("x!"), false, false, StringDecoder.ᐁ(""))) {
                type = this.ReadString().ToLower(MailUtils.EnglishCulture);
                hashtable[StringDecoder.ᐁ("7?>3;w.#*?")] = type;
            }

            string subType = null;
            // The subtype is read only if a type was read.
            if (flag) {
                if (flag = this.ExpectAny(StringDecoder.ᐁ("x!"), false, false, StringDecoder.ᐁ(""))) {
                    subType = this.ReadString().ToLower(MailUtils.EnglishCulture);
                    hashtable[StringDecoder.ᐁ("")] = subType;
                }
            }

            // contentType combines the type with a suffix that is empty when subType is null or
            // empty. A null type is formatted as empty text.
            string contentType = string.Format(StringDecoder.ᐁ(""), type, (subType != null && subType.Length > 0 ? StringDecoder.ᐁ("u") + subType : StringDecoder.ᐁ("")));

            hashtable[StringDecoder.ᐁ("954.?4.w.#*?")] = contentType;

            // The parameter list or nil, handled the same way as in the nested-parts branch.
            if (flag) {
                if (flag = this.Expect('(', false, true)) {
                    NameValueCollection nameValueCollection = new NameValueCollection();
                    while (!reader.Eof()) {
                        if (this.Expect(')', false, true)) {
                            break;
                        }
                        if (this.ExpectAny(StringDecoder.ᐁ("x!"), true, false)) {
                            string paramName = this.ReadString();
                            if (this.ExpectAny(StringDecoder.ᐁ("x!"), true, false)) {
                                string paramValue = this.ReadString();
                                nameValueCollection[paramName] = paramValue;
                            }
                        }
                    }
                    hashtable[StringDecoder.ᐁ("")] = nameValueCollection;
                } else if (flag = this.ExpectNil(false, true, StringDecoder.ᐁ(""))) {
                    hashtable[StringDecoder.ᐁ("")] = null;
                }
            }

            if (flag) {
                // This and the next two fields each accept a string or the nil word, so each may
                // store null.
                if (flag = this.ExpectAny(StringDecoder.ᐁ("x!4\u0014"), false, false, StringDecoder.ᐁ(""))) {
                    hashtable[StringDecoder.ᐁ("")] = this.ReadString();
                }
            }

            if (flag) {
                if (flag = this.ExpectAny(StringDecoder.ᐁ("x!4\u0014"), false, false, StringDecoder.ᐁ(""))) {
                    hashtable[StringDecoder.ᐁ("")] = this.ReadString();
                }
            }

            if (flag) {
                if (flag = this.ExpectAny(StringDecoder.ᐁ("x!4\u0014"), false, false, StringDecoder.ᐁ(""))) {
                    hashtable[StringDecoder.ᐁ("")] = this.ReadString();
                }
            }

            if (flag) {
                // An integer field. A value that overflows int throws from int.Parse.
                if (flag = this.ExpectAny(StringDecoder.ᐁ("jkhinolmbc"), false, false, StringDecoder.ᐁ(""))) {
                    hashtable[StringDecoder.ᐁ("")] = int.Parse(this.ReadDigits());
                }
            }

            // Only for this one contentType value does the part carry an envelope, a nested
            // structure and a line count, in that order.
            if (contentType == StringDecoder.ᐁ("")) {


                if (flag) {
                    // ReadEnvelope and ReadBodyStructure both need their '(' consumed first, which
                    // these Expect calls do.
                    if (flag = this.Expect('(', false, true, StringDecoder.ᐁ(""))) {
                        hashtable[StringDecoder.ᐁ("?4,?65*?")] = this.ReadEnvelope();
                    }
                }

                if (flag) {
                    if (flag = this.Expect('(', false, true, StringDecoder.ᐁ(""))) {
                        // The nested structure is stored as its own hashtable, so structures can
                        // nest to any depth.
                        hashtable[StringDecoder.ᐁ("85>#")] = this.ReadBodyStructure();
                    }
                }

                if (flag) {
                    if (flag = this.ExpectAny(StringDecoder.ᐁ("jkhinolmbc"), false, false, StringDecoder.ᐁ(""))) {
                        hashtable[StringDecoder.ᐁ("85>#w634?)")] = int.Parse(this.ReadDigits());
                    }
                }
            } else if (type == StringDecoder.ᐁ(".?\".")) {
 
 
                // The other fixed type value carries only a line count here.
                if (flag) {
                    if (flag = this.ExpectAny(StringDecoder.ᐁ("jkhinolmbc"), false, false, StringDecoder.ᐁ(""))) {
                        hashtable[StringDecoder.ᐁ("85>#w634?)")] = int.Parse(this.ReadDigits());
                    }
                }
            }

            // The last single-part field is a string or the nil word.
            if (flag) {
                if (flag = this.ExpectAny(StringDecoder.ᐁ("x!4\u0014"), false, false)) {
                    hashtable[StringDecoder.ᐁ("7>ow>3=?).")] = this.ReadString();
                }
            }
        }
        // Tail shared by both forms: a parenthesized string with a parameter list or nil, and a
        // required ')'; alternatively the nil word alone.
        if (flag) {
            // Inside this group, a missing string clears flag, so the later tail fields are
            // skipped.
            if (this.Expect('(', false, true)) {
                if (flag) {
                    if (flag = this.ExpectAny(StringDecoder.ᐁ("x!"), false, false, StringDecoder.ᐁ(""))) {
                        hashtable[StringDecoder.ᐁ("")] = this.ReadString();
                    }
                }

                // In this parameter loop, a missing name throws because its ExpectAny is required.
                if (this.Expect('(', false, true)) {
                    NameValueCollection value = new NameValueCollection();
                    while (!reader.Eof()) {
                        if (this.Expect(')', false, true)) {
                            break;
                        }
                        // Only validates the next character; the result is ignored.
                        this.ExpectAny(StringDecoder.ᐁ("x!"), true, false, StringDecoder.ᐁ(""));
                        string key = this.ReadString();
                        // This check is not required, but ReadString still throws if no string
                        // form follows.
                        this.ExpectAny(StringDecoder.ᐁ("x!"), false, false, StringDecoder.ᐁ(""));
                        value[key] = this.ReadString();
                    }
                    hashtable[StringDecoder.ᐁ("")] = value;
                }
                else {
                    // A nil word here is consumed if present; either way the slot is set to null.
                    this.ExpectNil(false, true, StringDecoder.ᐁ(""));
                    hashtable[StringDecoder.ᐁ("")] = null;
                }

                // The group's closing ')' is required and throws IMAP4ParseException when missing.
                this.Expect(')', true, true, StringDecoder.ᐁ(""));
            }
            else if (flag) {
                // Outside a group, only the nil word keeps flag true.
                if (flag = this.ExpectNil(false, true)) {
                    hashtable[StringDecoder.ᐁ("")] = null;
                }
            }
        }
        // A single string is wrapped as a one-element array; a '(' instead collects a list of
        // strings.
        if (flag && this.ExpectAny(StringDecoder.ᐁ("x!4\u0014"), false, false)) {
            hashtable[StringDecoder.ᐁ("")] = new string[] { this.ReadString() };
        }
        else if (flag) {
            // The list is read until a ')' is consumed.
            if (flag = this.Expect('(', false, true)) {
                ArrayList arrayList = new ArrayList();
                while (!reader.Eof()) {
                    if (this.Expect(')', false, true)) {
                        break;
                    }
                    if (this.ExpectAny(StringDecoder.ᐁ("x!"), false, false)) {
                        arrayList.Add(this.ReadString());
                    }
                }
                // The collected list is converted to string[], so consumers get the same type in
                // both cases.
                hashtable[StringDecoder.ᐁ("")] = (string[])arrayList.ToArray(typeof(string));
            }
        }
        if (flag) {
            if (flag = this.ExpectAny(StringDecoder.ᐁ("x!4\u0014"), false, false)) {
                hashtable[StringDecoder.ᐁ("")] = this.ReadString();
            }
        }
        // Any remaining values are gathered as a list of ReadExtensionData lists, as long as the
        // next character can start one.
        if (flag) {
            ArrayList extensions = new ArrayList();
            while (!reader.Eof()) {
                // The loop stops at the first character outside the accepted set, normally the
                // closing ')'.
                if (!this.ExpectAny(StringDecoder.ᐁ("rx!4\u0014jkhinolmbc"), false, false)) {
                    break;
                }
                extensions.Add(this.ReadExtensionData());
            }
            hashtable[StringDecoder.ᐁ("")] = extensions;
        }

        // The closing ')' is always required, even after a truncated field sequence.
        this.Expect(')', true, true, StringDecoder.ᐁ(""));
        return hashtable;
    }

    /// <summary>
    /// Expects the '(' to be already consumed. Reads a fixed sequence: two string fields, six
    /// address lists and two more strings, then a required ')'.
    /// </summary>
    private Hashtable ReadEnvelope() {
        Hashtable hashtable = new Hashtable();

        // These ExpectAny calls are non-required peeks whose results are ignored; they only skip
        // whitespace before each read.
        this.ExpectAny(StringDecoder.ᐁ("x!4\u0014"), false, false, StringDecoder.ᐁ(""));
        hashtable[StringDecoder.ᐁ(">;.?")] = this.ReadString();

        this.ExpectAny(StringDecoder.ᐁ("x!4\u0014"), false, false, StringDecoder.ᐁ(""));
        hashtable[StringDecoder.ᐁ(")/80?9.")] = this.ReadString();

        // Each address slot is either null for the nil word or a list of address tables.
        this.ExpectAny(StringDecoder.ᐁ("r4\u0014"), false, false, StringDecoder.ᐁ(""));
        hashtable[StringDecoder.ᐁ("<(57")] = this.ReadAddressList();

        this.ExpectAny(StringDecoder.ᐁ("r4\u0014"), false, false, StringDecoder.ᐁ(""));
        hashtable[StringDecoder.ᐁ(")?4>?(")] = this.ReadAddressList();

        this.ExpectAny(StringDecoder.ᐁ("r4\u0014"), false, false, StringDecoder.ᐁ(""));
        hashtable[StringDecoder.ᐁ("(?*6#w.5")] = this.ReadAddressList();

        this.ExpectAny(StringDecoder.ᐁ("r4\u0014"), false, false, StringDecoder.ᐁ(""));
        hashtable[StringDecoder.ᐁ(".5")] = this.ReadAddressList();

        this.ExpectAny(StringDecoder.ᐁ("r4\u0014"), false, false, StringDecoder.ᐁ(""));
        hashtable[StringDecoder.ᐁ("99")] = this.ReadAddressList();

        this.ExpectAny(StringDecoder.ᐁ("r4\u0014"), false, false, StringDecoder.ᐁ(""));
        hashtable[StringDecoder.ᐁ("899")] = this.ReadAddressList();

        this.ExpectAny(StringDecoder.ᐁ("x!4\u0014"), false, false, StringDecoder.ᐁ(""));
        hashtable[StringDecoder.ᐁ("")] = this.ReadString();

        this.ExpectAny(StringDecoder.ᐁ("x!"), false, false, StringDecoder.ᐁ(""));
        hashtable[StringDecoder.ᐁ("7?));=?w3>")] = this.ReadString();

        // A missing ')' throws IMAP4ParseException.
        this.Expect(')', true, true, StringDecoder.ᐁ(""));

        return hashtable;
    }

    /// <summary>
    /// Returns null for the nil word and otherwise a list of address tables, so a null result and
    /// an empty list are different cases.
    /// </summary>
    private ArrayList ReadAddressList() {
        // ExpectNil with consume set leaves the word consumed on success.
        if (this.ExpectNil(false, true)) {
            return null;
        }

        // Required and consuming: the list must start with a character from this set, otherwise an
        // exception is thrown.
        this.ExpectAny(StringDecoder.ᐁ("r"), true, true);

        ArrayList arrayList = new ArrayList();
        while (!reader.Eof()) {
            // Each iteration requires the next character to be in this set, so any other character
            // ends parsing with an exception.
            this.ExpectAny(StringDecoder.ᐁ("rs"), true, false);
            // A ')' ends the list and is consumed.
            if (this.Expect(')', false, true)) {
                break;
            }
            // Other allowed characters are skipped over only if Expect consumed them; a '(' begins
            // one address.
            if (!this.Expect('(', false, true)) {
                continue;
            }
            // ReadAddress consumes that address's closing ')'.
            arrayList.Add(this.ReadAddress());
        }
        return arrayList;
    }

    /// <summary>
    /// Reads four string-or-nil fields, in fixed order, into one table.
    /// </summary>
    private Hashtable ReadAddress() {
        Hashtable hashtable = new Hashtable();
        // Again a non-required peek used only to skip whitespace before ReadString.
        this.ExpectAny(StringDecoder.ᐁ("x!4\u0014"), false, false, StringDecoder.ᐁ(""));
        hashtable[StringDecoder.ᐁ("4;7?")] = this.ReadString();
        this.ExpectAny(StringDecoder.ᐁ("x!4\u0014"), false, false, StringDecoder.ᐁ(""));
        hashtable[StringDecoder.ᐁ("(5/.?")] = this.ReadString();
        this.ExpectAny(StringDecoder.ᐁ("x!4\u0014"), false, false, StringDecoder.ᐁ(""));
        hashtable[StringDecoder.ᐁ("7;3685\"")] = this.ReadString();
        this.ExpectAny(StringDecoder.ᐁ("x!4\u0014"), false, false, StringDecoder.ᐁ(""));
        hashtable[StringDecoder.ᐁ("25).")] = this.ReadString();
        // The address's ')' is required.
        this.Expect(')', true, true, StringDecoder.ᐁ(""));

        return hashtable;
    }

    /// <summary>
    /// Reads fetch items as keyword/value pairs. The key decides which reader parses the value, and
    /// the loop ends when a ')' is consumed.
    /// </summary>
    private Hashtable ReadFetchData() {
        Hashtable hashtable = new Hashtable();
        // The opening '(' is optional, so item text without it still parses.
        this.Expect('(', false, true, StringDecoder.ᐁ(""));
        while (!reader.Eof()) {
            // Only atom-start characters begin an item; other characters go straight to the ')'
            // check below.
            if (this.ExpectAny(CharacterSets.ResponseSpecials, false, false)) {
                // Keys are lowercased, and most of them are stored under that lowercased form.
                string key = this.ReadAtom().ToLower(MailUtils.EnglishCulture);

                // The flags list keeps a leading backslash, because ReadAtom('\\') starts the atom
                // with it.
                if (key == StringDecoder.ᐁ("<6;=)")) {
                    this.Expect('(', false, true, StringDecoder.ᐁ(""));
                    ArrayList arrayList = new ArrayList();
                    while (!reader.Eof()) {
                        // Expect consumes the backslash first, so it is put back in through
                        // ReadAtom's first-character argument.
                        if (this.Expect('\\', false, true)) {
                            arrayList.Add(this.ReadAtom('\\'));
                        }
                        else if (this.ExpectAny(CharacterSets.ResponseSpecials, false, false)) {
                            arrayList.Add(this.ReadAtom());
                        }
                        // The list ends when its ')' is consumed.
                        if (this.Expect(')', false, true)) {
                            break;
                        }
                    }
                    hashtable[StringDecoder.ᐁ("<6;=)")] = arrayList;
                }
                else if (key == StringDecoder.ᐁ("") || key == StringDecoder.ᐁ("/3>")) {
                    // This check does not throw, so a non-digit is consumed by GetNext and
                    // dropped, and int.Parse then receives only the digits that follow.
                    this.ExpectAny(StringDecoder.ᐁ("jkhinolmbc"), false, false, string.Format(StringDecoder.ᐁ(""), key.ToUpper(MailUtils.EnglishCulture)));
                    // Stored under the lowercased key itself.
                    hashtable[key] = int.Parse(this.ReadDigits(reader.GetNext()));
                }
                else if (key == StringDecoder.ᐁ("") || key == StringDecoder.ᐁ("") || key == StringDecoder.ᐁ("")) {
                    // These keys require a string-form value, so anything else throws.
                    this.ExpectAny(StringDecoder.ᐁ("4\u0014x!"), true, false, string.Format(StringDecoder.ᐁ(""), key.ToUpper(MailUtils.EnglishCulture)));
                    hashtable[key] = this.ReadString();
                }
                else if (key == StringDecoder.ᐁ("34.?(4;6>;.?")) {
                    // This key accepts only a quoted value, and the opening quote is consumed
                    // before ReadQuoted runs.
                    if (this.Expect('"', true, true, StringDecoder.ᐁ(""))) {
                        hashtable[key] = this.ReadQuoted();
                    }
                }
                else if (key == StringDecoder.ᐁ("85>#") || key == StringDecoder.ᐁ("85>#).(/9./(?")) {
                    // The structure's '(' is consumed here, as ReadBodyStructure requires. Without
                    // it, null is stored and nothing more is consumed.
                    if (this.Expect('(', false, true, string.Format(StringDecoder.ᐁ(""), key.ToUpper()))) {
                        hashtable[key] = this.ReadBodyStructure();
                    }
                    else {
                        // The value is stored as null, and any token in that position is left
                        // unread for the loop.
                        hashtable[key] = null;
                    }
                }
                else if (key == StringDecoder.ᐁ("?4,?65*?")) {
                    // Same pattern as above for the envelope: '(' consumed, otherwise null.
                    if (this.Expect('(', false, true, StringDecoder.ᐁ(""))) {
                        hashtable[key] = this.ReadEnvelope();
                    }
                    else {
                        hashtable[key] = null;
                    }
                }
                else if (key.StartsWith(StringDecoder.ᐁ("85>#\u0001"))) {
                    // Reads the rest of the section specification through the closing ']', which
                    // is included.
                    string sectionName = this.ReadUntil(']', true);

                    // If the expected ending is missing, an IMAP4ParseException is thrown.
                    if (sectionName.EndsWith(StringDecoder.ᐁ("\u0007"))) {
                        // TrimEnd removes every trailing ']', so Name never ends with one.
                        sectionName = sectionName.TrimEnd(new char[] { ']' });
                    }
                    else {
                        throw new IMAP4ParseException(StringDecoder.ᐁ(""));
                    }

                    // Offset stays 0 unless a <number> part follows.
                    int offset = 0;
                    // Within the angle brackets a digit is required, and so is the closing '>'.
                    if (this.Expect('<', false, true)) {
                        this.ExpectAny(StringDecoder.ᐁ("jkhinolmbc"), true, false, StringDecoder.ᐁ(""));
                        // ReadDigits(GetNext()) includes the digit that was just peeked.
                        offset = int.Parse(this.ReadDigits(reader.GetNext()));
                        this.Expect('>', true, true);
                    }

                    // The section list is created on first use and shared by all section items of
                    // the same response, in the order they arrive.
                    ArrayList sections = (ArrayList)hashtable[StringDecoder.ᐁ("")];
                    // The list is created only when none exists yet, so later items append to the
                    // same list.
                    if (sections == null) {
                        hashtable[StringDecoder.ᐁ("")] = sections = new ArrayList();
                    }

                    // Each section item becomes one MessageSection holding its name, offset and
                    // data.
                    MessageSection messageSection = new MessageSection();
                    messageSection.Name = sectionName;
                    messageSection.Offset = offset;
                    // The data may be a literal, a quoted string or null for the nil word.
                    messageSection.Data = this.ReadString();
                    sections.Add(messageSection);
                }
            }
            // Checked after every item, including unrecognized keys, whose values are not read on
            // their own.
            if (this.Expect(')', false, true)) {
                break;
            }
        }
        return hashtable;
    }

    /// <summary>
    /// Reads a name followed by a parenthesized list of key/number pairs. It also keeps the raw
    /// text of that list, from '(' through ')'.
    /// </summary>
    private Hashtable ReadStatusData() {
        // Keys are stored using the hash provider and comparer from ImapUtils.
        Hashtable hashtable = new Hashtable(10, ImapUtils.HashProvider, ImapUtils.KeyComparer);
        // A quoted name goes through ReadString; otherwise an atom is required.
        if (this.Expect('"', false, false)) {
            hashtable[StringDecoder.ᐁ("7;3685\"")] = this.ReadString();
        }
        else if (this.ExpectAny(CharacterSets.ResponseSpecials, true, false, StringDecoder.ᐁ(""))) {
            // ExpectAny only peeked, so ReadAtom starts with the name's first character.
            hashtable[StringDecoder.ᐁ("7;3685\"")] = this.ReadAtom();
        }
        // The result is ignored; the call only skips whitespace, so pos points at the next
        // character.
        this.Expect('(', false, false, StringDecoder.ᐁ(""));
        // pos marks where the raw-text copy starts.
        int pos = reader.Pos;
        // Consumed unconditionally, whatever that character is.
        reader.GetNext();
        while (!reader.Eof()) {
            // In each iteration the next character must start an atom; otherwise an exception is
            // thrown.
            if (this.ExpectAny(CharacterSets.ResponseSpecials, true, false, StringDecoder.ᐁ(""))) {
                string key = this.ReadAtom();
                // A non-digit at this point is consumed and dropped by ReadDigits(char), and
                // int.Parse("") then throws FormatException.
                this.ExpectAny(StringDecoder.ᐁ("jkhinolmbc"), false, false, string.Format(StringDecoder.ᐁ(""), key.ToUpper(MailUtils.EnglishCulture)));
                // Stored under the key as read, without lowercasing.
                hashtable[key] = int.Parse(this.ReadDigits(reader.GetNext()));
            }
            // Only peeks, so reader.Pos is still at the ')' when the substring is taken.
            if (this.Expect(')', false, false)) {
                // The cast works only when reader is a BufferedScanner; any other reader throws
                // InvalidCastException. The length includes the ')': for "(a 3)" with pos 10, Pos
                // is 14 and the length is 5.
                hashtable[StringDecoder.ᐁ("")] = ((BufferedScanner)reader).buffer.Substring(pos, (reader.Pos - pos) + 1);
                // Consumes the ')' after the copy, so the caller's ReadLine starts after the list.
                reader.GetNext();
                break;
            }
        }
        return hashtable;
    }

}
