using System;
using System.IO;
using jallaTia.Net.Mail.Imap;

// Prints each response IMAP4 reads from a server transcript (a file, or standard input).
// usage: ImapResponses.exe [TRANSCRIPT]
internal static class Program
{
	private static void Main(string[] args)
	{
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		IMAP4 imap = new IMAP4(input);
		ResponseToken response;

		do
		{
			response = imap.ReadResponse();
			Console.WriteLine("{0,-12} tag={1} number={2} keyword={3} text={4} pos={5}..{6}",
				response.Kind, response.Tag, response.Number, response.Keyword, response.Text, response.Start, response.End);
		}
		while (response.Kind != ImapFlagKind.EndOfData);
	}
}
