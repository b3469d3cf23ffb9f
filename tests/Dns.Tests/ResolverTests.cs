/*
 * Checks the resolver end to end against the shared Dnsmasq fixture server and against small
 * hand-made UDP and TCP servers whose replies are built from the request bytes, covering record
 * parsing, fallback across servers and transports, error reporting and socket cleanup. The codec
 * tests build and parse wire bytes with no network at all. Each test makes its own DnsResolver
 * through the Resolver helper, so a Timeout or ConnectionType change in one test never carries
 * over to another.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using jallaTia.Net.Dns;
using jallaTia.Net.Dns.Records;
using jallaTia.Net.Dns.Utils;
using Xunit;

/// <summary>
/// xUnit builds one Dnsmasq instance for the whole class and hands that same object to every test's
/// constructor, so all tests query one server.
/// </summary>
public class ResolverTests : IClassFixture<Dnsmasq>
{
	private readonly Dnsmasq dns;

	public ResolverTests(Dnsmasq dns) { this.dns = dns; }

	private DnsResolver Resolver(params string[] servers)
	{
		// A call with no arguments still gets an empty params array, never null, so the length
		// check falls back to the fixture's server; names passed in replace it entirely, in the
		// given order.
		return new DnsResolver(servers.Length > 0 ? servers : new[] { dns.Server }) { Timeout = 2000 };
	}

	[Fact]
	public void ResolvesEachRecordTypeOverUdp()
	{
		DnsResolver r = Resolver();

		Assert.True(r.Resolve("www.example.test", QueryType.A), r.LastError);
		Assert.Equal("10.2.2.2", ((ARecord)r.Answers[0]).IPAddress);
		Assert.Equal("www.example.test", r.ResponseQuestions[0].Question);
		Assert.True(r.ResponseHeader.IsResponse);
		Assert.Equal(1, r.ResponseHeader.ANCount);

		Assert.True(r.Resolve("www.example.test", QueryType.AAAA), r.LastError);
		Assert.Equal("fd00::1", ((AAAARecord)r.Answers[0]).IPv6Address);

		Assert.True(r.Resolve("example.test", QueryType.MX), r.LastError);
		// Sorting by Preference keeps the checks independent of the order in which the server
		// lists the MX answers.
		MXRecord[] mx = r.Answers.Cast<MXRecord>().OrderBy(m => m.Preference).ToArray();
		Assert.Equal(new[] { "mail1.example.test", "mail2.example.test", "nohost.example.test" }, mx.Select(m => m.Exchange));
		Assert.Equal(new[] { 10, 20, 30 }, mx.Select(m => m.Preference));
		Assert.Equal(3, r.SelectRecordsOf(QueryType.MX).Count);
		// Three exchanges but only two additional A records, so one exchange comes back without an
		// address; the next assertion shows the resolver-wide SelectRecordsOf finds exactly those
		// records, in the same order.
		Assert.Equal(2, r.Additionals.SelectRecordsOf(QueryType.A).Count);
		Assert.Equal(r.Additionals.Cast<object>(), r.SelectRecordsOf(QueryType.A).Cast<object>());

		Assert.True(r.Resolve("example.test", QueryType.TXT), r.LastError);
		Assert.Equal("v=spf1 -all", ((TXTRecord)r.Answers[0]).Text);

		Assert.True(r.Resolve("_sip._tcp.example.test", QueryType.SRV), r.LastError);
		SRVRecord srv = (SRVRecord)r.Answers[0];
		Assert.Equal(new object[] { 1, 5, 5060, "sip.example.test" }, new object[] { srv.Priority, srv.Weight, srv.Port, srv.Target });

		Assert.True(r.Resolve("alias.example.test", QueryType.CNAME), r.LastError);
		Assert.Equal("www.example.test", ((CNAMERecord)r.Answers[0]).CanonicalName);
		Assert.True(r.Answers[0].TTL > 0 && !r.Answers[0].Expired);

		Assert.True(r.Resolve("isdn.example.test", QueryType.ISDN), r.LastError);
		ISDNRecord isdn = (ISDNRecord)r.Answers[0];
		Assert.Equal(new[] { "15550100", null }, new[] { isdn.ISDNAddress, isdn.SubAddress });
	}

	[Fact]
	public void EachLookupClosesItsSocket()
	{
		DnsResolver r = Resolver();
		Assert.True(r.Resolve("www.example.test"), r.LastError);
		// The baseline is taken after one lookup, so handles opened once on first use are not
		// counted; /proc/self/fd lists this process's open descriptors on Linux.
		int before = Directory.GetFiles("/proc/self/fd").Length;

		for (int i = 0; i < 10; i++)
			Assert.True(r.Resolve("www.example.test"), r.LastError);

		// The range tolerates unrelated descriptors coming and going, but ten leaked sockets, one
		// per lookup, would push the difference past 3.
		Assert.InRange(Directory.GetFiles("/proc/self/fd").Length - before, -10, 3);
	}

	[Theory]
	[InlineData(ConnectionType.TCPOnly)]
	[InlineData(ConnectionType.FirstUDPThenTCP)]
	[InlineData(ConnectionType.FirstTCPThenUDP)]
	public void ResolvesOverEachConnectionType(ConnectionType type)
	{
		DnsResolver r = Resolver();
		r.ConnectionType = type;

		Assert.True(r.Resolve("example.test", QueryType.MX), r.LastError);
		Assert.Equal(3, r.Answers.Count);
	}

	[Fact]
	public void BeginResolveGivesTheSameResult()
	{
		DnsResolver r = Resolver();

		// With null callback and state, EndResolve waits for the lookup and returns the bool
		// Resolve would, leaving the answers on the resolver.
		IAsyncResult ar = r.BeginResolve("www.example.test", QueryType.A, null, null);

		Assert.True(r.EndResolve(ar));
		Assert.Equal("10.2.2.2", ((ARecord)r.Answers[0]).IPAddress);
	}

	[Fact]
	public void ServerThatDoesNotAnswerIsReportedAndTheNextOneIsAsked()
	{
		string dead = "127.0.0.1:" + Ports.FreePort();
		DnsResolver r = Resolver(dead);
		r.Timeout = 300;
		int raised = 0;
		r.OnError += (s, e) => raised++;

		// Exceptions are off by default, as the later assignment shows, so the failure is reported
		// through LastError, the OnError event and the log, each naming the silent server.
		Assert.False(r.Resolve("www.example.test"));
		Assert.Contains(dead, r.LastError);
		Assert.True(raised > 0);
		Assert.Contains(dead, r.GetLog());

		r.DisableExceptions = false;
		// Assert.Throws matches the exact type, so the resolver must throw a plain Exception, not
		// a subclass.
		Assert.Throws<Exception>(() => r.Resolve("www.example.test"));

		// Listed first, the silent server is tried and given up on; the second answers, and
		// CurrentDNSServer reports the one that did.
		DnsResolver two = Resolver(dead, dns.Server);
		two.Timeout = 300;
		Assert.True(two.Resolve("www.example.test"));
		Assert.Equal(dns.Server, two.CurrentDNSServer);
	}

	[Fact]
	public async Task RecordsOfAServerThatFailedAreNotKept()
	{
		UdpClient failing = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
		Task server = Task.Run(() =>
		{
			IPEndPoint from = null;
			byte[] request = failing.Receive(ref from);
			// The reply is the request itself with one record appended, so its question section
			// stays valid; the header patches below turn it into a failed answer.
			byte[] response = request.Concat(new byte[] { 0xC0, 12, 0, 1, 0, 1, 0, 0, 0, 60, 0, 4, 10, 9, 9, 9 }).ToArray();
			response[2] |= 0x80; // a response, NameError, with one A record in its authority section
			response[3] = 3;
			response[9] = 1;
			failing.Send(response, response.Length, from);
		});

		// The crafted server is asked first, but its reply carries an error code, so the resolver
		// must move on and keep only the fixture server's sections.
		DnsResolver r = Resolver("127.0.0.1:" + ((IPEndPoint)failing.Client.LocalEndPoint).Port, dns.Server);

		Assert.True(r.Resolve("www.example.test"), r.LastError);
		await server;
		failing.Close();
		Assert.Equal(dns.Server, r.CurrentDNSServer);
		Assert.Equal(0, r.ResponseHeader.NSCount);
		// The authority record from the failed reply must not survive into Authorities or the
		// header's NSCount after the second server answers.
		Assert.Empty(r.Authorities);
		Assert.Equal("10.2.2.2", ((ARecord)r.Answers.Cast<ResourceRecord>().Single()).IPAddress);
	}

	[Fact]
	public async Task TcpServerThatStaysSilentIsLeftForUdp()
	{
		TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start(); // takes the connection and never answers
		int port = ((IPEndPoint)silent.LocalEndpoint).Port;
		// TCP and UDP ports are separate, so the UDP client can bind the same number and one
		// server entry reaches both.
		UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
		Task server = Task.Run(() =>
		{
			IPEndPoint from = null;
			byte[] request = udp.Receive(ref from);
			byte[] response = request.Concat(new byte[] { 0xC0, 12, 0, 1, 0, 1, 0, 0, 0, 60, 0, 4, 10, 9, 9, 9 }).ToArray();
			response[2] |= 0x80; // a response with one A record
			response[7] = 1;
			udp.Send(response, response.Length, from);
		});

		DnsResolver r = Resolver("127.0.0.1:" + port);
		r.Timeout = 500;
		// FirstTCPThenUDP starts on the silent TCP side; only once that attempt gives up does the
		// query go over UDP and get the crafted answer.
		r.ConnectionType = ConnectionType.FirstTCPThenUDP;

		Assert.True(r.Resolve("www.example.test"), r.LastError);
		await server;
		udp.Close();
		Assert.Equal("10.9.9.9", ((ARecord)r.Answers[0]).IPAddress);

		r.ConnectionType = ConnectionType.TCPOnly;
		Assert.False(r.Resolve("www.example.test"));
		silent.Stop();
		Assert.NotEmpty(r.LastError);
	}

	[Fact]
	public void NameThatDoesNotExistIsNotResolved()
	{
		DnsResolver r = Resolver();

		Assert.False(r.Resolve("nosuch.example.test"));
		Assert.NotEqual(ResponseCode.NoError, r.ResponseHeader.ServerResponse);
		Assert.Contains(r.ResponseHeader.ServerResponse.ToString(), r.LastError);
	}

	[Fact]
	public void DefaultServersAreThoseOfThisMachine()
	{
		string[] expected = File.ReadAllLines("/etc/resolv.conf")
			.Where(l => l.StartsWith("nameserver")).Select(l => l.Split(' ', '\t').Last()).ToArray();

		// Intersect keeps the first sequence's order, so this passes only if every listed
		// nameserver appears in GetDefaultServers(true) in the file's order; extra entries there
		// are allowed.
		Assert.Equal(expected, DnsResolver.GetDefaultServers(true).Intersect(expected));
		Assert.Equal(DnsResolver.GetDefaultServers(false), DnsResolver.Default.DNSAddresses);
	}

	[Fact]
	public void UnknownRecordTypeKeepsItsRawData()
	{
		DnsResolver r = Resolver();

		// The exact GetType check shows the parser has no record class for this type, so the
		// answer stays a plain ResourceRecord holding its raw data bytes.
		Assert.True(r.Resolve("odd.example.test", (QueryType)99));
		ResourceRecord record = r.Answers[0];
		Assert.Equal(typeof(ResourceRecord), record.GetType());
		Assert.Equal(new byte[] { 10, 11, 12 }, record.ResourceData);
	}

	[Fact]
	public async Task TcpRequestAndResponseCarryALengthPrefix()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		int announced = -1, received = -1;
		Task server = Task.Run(() =>
		{
			using (TcpClient client = listener.AcceptTcpClient())
			{
				NetworkStream s = client.GetStream();
				// Two bytes give the message length, high byte first: bytes 0 and 40 announce 40.
				announced = (s.ReadByte() << 8) | s.ReadByte();
				byte[] request = new byte[announced];
				received = s.Read(request, 0, announced);
				request[2] |= 0x80; // the same message back, as a response with no records
				byte[] response = new byte[received + 2];
				response[0] = (byte)(received >> 8);
				response[1] = (byte)received;
				Array.Copy(request, 0, response, 2, received);
				// The first write holds the two prefix bytes and six message bytes; the pause
				// forces the resolver to keep reading until the announced length has arrived
				// rather than parse a partial message.
				s.Write(response, 0, 8); // in two pieces, as a slow link hands it on
				Thread.Sleep(300);
				s.Write(response, 8, response.Length - 8);
			}
		});

		DnsResolver r = Resolver("127.0.0.1:" + port);
		r.ConnectionType = ConnectionType.TCPOnly;

		Assert.True(r.Resolve("www.example.test"), r.LastError);
		await server;
		listener.Stop();
		// The prefix equals the request's own length, so it counts message bytes only, not its own
		// two bytes.
		Assert.Equal(r.GetRequest().Length, announced);
		Assert.Equal(announced, received);
		Assert.Equal("www.example.test", r.ResponseQuestions[0].Question);
	}
}

public class CodecTests
{
	/// <summary>
	/// Tracing: the first name spans bytes 0 to 18, ending on the zero byte, so offset lands on 19;
	/// the second reads three letters and the two pointer bytes, stopping at 25 without stepping
	/// through the pointed-to labels, and the last byte stays unread.
	/// </summary>
	[Fact]
	public void DomainNamesFollowCompressionPointers()
	{
		// "mail.example.test" at 0, then "www" followed by a pointer to offset 5 ("example.test")
		byte[] data = { 4, (byte)'m', (byte)'a', (byte)'i', (byte)'l', 7, (byte)'e', (byte)'x', (byte)'a', (byte)'m', (byte)'p', (byte)'l', (byte)'e',
			4, (byte)'t', (byte)'e', (byte)'s', (byte)'t', 0, 3, (byte)'w', (byte)'w', (byte)'w', 0xC0, 5, 0xFF };
		int offset = 0;
		Assert.Equal("mail.example.test", Codec.ExtractDomain(data, ref offset));
		Assert.Equal(19, offset);
		Assert.Equal("www.example.test", Codec.ExtractDomain(data, ref offset));
		Assert.Equal(25, offset);

		// A pointer to its own offset would loop forever, so ExtractDomain must detect it and
		// throw.
		byte[] loop = { 0xC0, 0 };
		offset = 0;
		Assert.Throws<Exception>(() => Codec.ExtractDomain(loop, ref offset));
	}

	[Fact]
	public void RequestNamesEndOnceAndSkipTheEmptyFirstLabel()
	{
		DnsResolver r = new DnsResolver(new[] { "127.0.0.1" });
		r.Question = "www.example.test";
		r.QueryType = QueryType.MX;
		byte[] request = r.GetRequest();

		// Offset 12 skips the fixed-size DNS header, so parsing starts at the question name.
		int offset = 12;
		Assert.Equal("www.example.test", Codec.ExtractDomain(request, ref offset));
		Assert.Equal((int)QueryType.MX, Codec.ExtractInt16(request, ref offset));
		Assert.Equal((int)QueryClass.IN, Codec.ExtractInt16(request, ref offset));
		// Ending exactly at the array's length shows the name has a single terminator and nothing
		// follows type and class.
		Assert.Equal(request.Length, offset);
	}

	[Fact]
	public void HeaderFlagsSurviveTheWire()
	{
		DnsMsgHeader header = new DnsMsgHeader(1234, OpCode.Status);
		header.IsResponse = true;
		header.AuthoritativeAnswer = true;
		header.RecursionDesired = false;
		header.RecursionAvailable = true;
		header.ServerResponse = ResponseCode.Refused;
		header.QDCount = 1;

		DnsMsgHeader read = new DnsMsgHeader(header.GetHeader());

		Assert.Equal(1234, read.ID);
		Assert.Equal(OpCode.Status, read.OpCode);
		Assert.True(read.IsResponse && read.AuthoritativeAnswer && read.RecursionAvailable);
		Assert.False(read.RecursionDesired || read.HasTruncatedCharacters);
		Assert.Equal(ResponseCode.Refused, read.ServerResponse);
		Assert.Equal(1, read.QDCount);

		// Flags share header bytes, so clearing IsResponse and the response code must leave the
		// OpCode and AuthoritativeAnswer bits as they were.
		read.IsResponse = false;
		read.ServerResponse = ResponseCode.NoError;
		Assert.Equal(OpCode.Status, read.OpCode);
		Assert.True(read.AuthoritativeAnswer);

		read.Reset(4321);
		Assert.Equal(4321, read.ID);
		Assert.Equal(OpCode.Query, read.OpCode);
	}

	[Fact]
	public void ServersParseWithAndWithoutPort()
	{
		// The second argument is the port used when the text gives none; a bare IPv6 address is
		// not split at its colons, while the bracketed form carries its own port.
		Assert.Equal(new HostEndpoint("127.0.0.1", 5353), SystemDns.ParseHostAndPort("127.0.0.1:5353", 53));
		Assert.Equal(new HostEndpoint("ns.example.test", 53), SystemDns.ParseHostAndPort("ns.example.test", 53));
		Assert.Equal(new HostEndpoint("::1", 53), SystemDns.ParseHostAndPort("::1", 53));
		Assert.Equal(new HostEndpoint("::1", 5353), SystemDns.ParseHostAndPort("[::1]:5353", 53));
		Assert.Null(SystemDns.TryParseAddress("ns.example.test"));
	}
}
