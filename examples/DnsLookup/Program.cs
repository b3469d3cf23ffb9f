/*
 * Command-line lookup: parses the name, optional type, servers and --tcp flag, sets up a
 * DnsResolver, and prints each record section. For MX it also builds and sorts an
 * MXServerCollection. It returns 2 when arguments are missing, 1 when the lookup fails, and 0
 * otherwise.
 */
using System;
using jallaTia.Net.Dns;
using jallaTia.Net.Dns.Records;
using jallaTia.Net.Mail.MXValidate;

// Resolves a name and type against the given dns servers and prints the records;
// for MX, also the domain's MX servers with their addresses as XML (MXServerCollection).
// usage: DnsLookup.exe NAME [TYPE] [SERVER[:PORT] ...] [--tcp]
internal static class Program
{
	private static int Main(string[] args)
	{
		if (args.Length == 0)
		{
			Console.Error.WriteLine("usage: DnsLookup.exe NAME [TYPE] [SERVER[:PORT] ...] [--tcp]");
			return 2;
		}

		// The type is parsed case-insensitively, so mx and MX both work, and a name that is not a
		// QueryType makes Enum.Parse throw. With no type, or --tcp in its place, A is used.
		QueryType type = args.Length > 1 && args[1] != "--tcp" ? (QueryType)Enum.Parse(typeof(QueryType), args[1], true) : QueryType.A;
		// Servers are taken from the third argument on, skipping --tcp.
		string[] servers = Array.FindAll(args, a => Array.IndexOf(args, a) > 1 && a != "--tcp");
		DnsResolver resolver = servers.Length > 0 ? new DnsResolver(servers) : new DnsResolver();

		resolver.Timeout = 3000;
		if (Array.IndexOf(args, "--tcp") >= 0)
		{
			resolver.ConnectionType = ConnectionType.TCPOnly;
		}

		if (!resolver.Resolve(args[0], type))
		{
			Console.Error.WriteLine("not resolved: " + resolver.LastError);
			return 1;
		}

		Console.WriteLine(";; {0} {1}, server {2}, id {3}", args[0], type, resolver.CurrentDNSServer, resolver.ResponseHeader.ID);
		Print("answer", resolver.Answers);
		Print("authority", resolver.Authorities);
		Print("additional", resolver.Additionals);

		if (type == QueryType.MX)
		{
			MXServerCollection mxServers = new MXServerCollection();
			mxServers.Domain = args[0];
			mxServers.Add((MXRecord[])resolver.SelectRecordsOf(QueryType.MX).ToArray(typeof(MXRecord)), resolver, true);
			mxServers.Sort();
			Console.WriteLine(mxServers.ToString());
		}
		return 0;
	}

	private static void Print(string section, RecordCollection records)
	{
		foreach (ResourceRecord record in records)
		{
			Console.WriteLine("{0}: {1}", section, record);
		}
	}
}
