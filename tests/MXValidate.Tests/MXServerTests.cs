/*
 * Tests MX lookup and the MX server collection types against a local dnsmasq, which the class
 * fixture shares across all tests in the class. Lookup asks that server for the example.test MX
 * records, feeds them to MXServerCollection.Add and sorts the result. The zone gives three
 * exchanges with preferences 10, 20 and 30, and the last has no address record. The other tests
 * build servers by hand to check the XML string round trip, the null-first case-insensitive
 * comparers, matching addresses to names, and the address string property.
 */
using System;
using System.Linq;
using System.Net;
using jallaTia.Net.Dns;
using jallaTia.Net.Dns.Records;
using jallaTia.Net.Mail.MXValidate;
using Xunit;

public class MXServerTests : IClassFixture<Dnsmasq>
{
	private readonly Dnsmasq dns;

	public MXServerTests(Dnsmasq dns) { this.dns = dns; }

	private MXServerCollection Lookup(bool issueIPAddressResolve, out DnsResolver resolver)
	{
		// The resolver is handed back so that tests can inspect its answers after Add has run.
		resolver = new DnsResolver(new[] { dns.Server }) { Timeout = 2000 };
		// If the query fails, LastError is shown as the failure message.
		Assert.True(resolver.Resolve("example.test", QueryType.MX), resolver.LastError);
		MXRecord[] records = (MXRecord[])resolver.SelectRecordsOf(QueryType.MX).ToArray(typeof(MXRecord));
		MXServerCollection servers = new MXServerCollection();
		// Add returns how many servers it added, three for the zone's three MX records.
		Assert.Equal(3, servers.Add(records, resolver, issueIPAddressResolve));
		// Sort orders by domain name without regard to case, as the comparer test shows; here that
		// happens to match preference order too.
		servers.Sort();
		return servers;
	}

	[Fact]
	public void ServersAreBuiltFromMXRecordsWithTheirAddresses()
	{
		DnsResolver resolver;
		MXServerCollection servers = Lookup(true, out resolver);

		Assert.Equal(new[] { "mail1.example.test", "mail2.example.test", "nohost.example.test" }, servers.Cast<MXServer>().Select(s => s.DomainName));
		Assert.Equal(new[] { 10, 20, 30 }, servers.Cast<MXServer>().Select(s => s.Preference));
		Assert.Equal(new[] { "10.1.1.1" }, servers[0].IPAddresses);
		Assert.Equal(new[] { "10.1.1.2" }, servers[1].IPAddresses);
		// nohost has no address record in the zone, so its address list stays empty.
		Assert.Empty(servers[2].AddressList);
	}

	[Fact]
	public void WithoutResolveOnlyHeldAddressesAreUsed()
	{
		DnsResolver resolver;
		MXServerCollection servers = Lookup(false, out resolver);

		Assert.Equal(new[] { "10.1.1.1" }, servers[0].IPAddresses);
		Assert.Empty(servers[2].AddressList);
		Assert.Equal(3, resolver.Answers.Count); // no second query replaced the MX answer
	}

	[Fact]
	public void XmlReadsBackIntoTheSameServers()
	{
		MXServerCollection servers = new MXServerCollection();
		// One IPv4 and one IPv6 address, so that both families must survive the string form.
		servers.Add(new MXServer("b.example.test", 20, new[] { IPAddress.Parse("10.0.0.2"), IPAddress.Parse("fd00::2") }));
		servers.Add(new MXServer("a.example.test", 10, new IPAddress[0]));

		// string.Format calls ToString, and FromString parses that text back. Read order is
		// insertion order, because no Sort is called.
		MXServerCollection read = MXServerCollection.FromString(string.Format("{0}", servers));

		Assert.Equal(2, read.Count);
		Assert.Equal("b.example.test", read[0].DomainName);
		Assert.Equal(20, read[0].Preference);
		Assert.Equal(new[] { "10.0.0.2", "fd00::2" }, read[0].IPAddresses);
		Assert.Equal("a.example.test", read[1].DomainName);
		Assert.Empty(read[1].AddressList);
	}

	[Fact]
	public void SortAndComparersPutNullFirstAndIgnoreCase()
	{
		MXServerCollection servers = new MXServerCollection();
		servers.Add(new MXServer("b.example.test", 1, null));
		// A null entry is allowed in the collection and must sort ahead of every server.
		servers.Add(null);
		servers.Add(new MXServer("A.example.test", 2, null));
		servers.Sort();
		Assert.Null(servers[0]);
		// A with preference 2 lands before b with preference 1, so Sort goes by name without case
		// and not by preference.
		Assert.Equal("A.example.test", servers[1].DomainName);

		MXServerNameComparer names = MXServerNameComparer.GetInstance();
		Assert.Equal(0, names.Compare(new MXServer("X", 0, null), new MXServer("x", 1, null)));
		// A server compares greater than null, and two nulls compare equal.
		Assert.True(names.Compare(new MXServer("x", 0, null), null) > 0);
		Assert.Equal(0, names.Compare(null, null));

		MXServerCollectionComparer domains = MXServerCollectionComparer.GetInstance();
		MXServerCollection lower = new MXServerCollection { Domain = "example.test" };
		Assert.Equal(0, domains.Compare(lower, new MXServerCollection { Domain = "EXAMPLE.test" }));
		Assert.True(domains.Compare(null, lower) < 0);
	}

	[Fact]
	public void CollectAddressesMatchesNamesWithoutCaseAndSkipsNulls()
	{
		ARecord a = new ARecord { Name = "Mail.Example.Test", IP = IPAddress.Parse("10.0.0.1") };
		ARecord other = new ARecord { Name = "other.example.test", IP = IPAddress.Parse("10.0.0.9") };

		Assert.Equal(new[] { a.IP }, MXServer.CollectAddresses("mail.example.test", new[] { null, a, other }));
		Assert.Empty(MXServer.CollectAddresses("none.example.test", new[] { a }));
		Assert.Empty(MXServer.ResolveAddresses("mail.example.test", null, true));
	}

	[Fact]
	public void ExchangeCountAndAddressStrings()
	{
		MXServerCollection servers = new MXServerCollection();
		servers.Add(new MXServer());
		servers.Add(new MXServer());
		// ExchangeCount reports the number of servers until it is set, and after that it reports
		// the set value.
		Assert.Equal(2, servers.ExchangeCount);
		servers.ExchangeCount = 5;
		Assert.Equal(5, servers.ExchangeCount);

		MXServer server = new MXServer { IPAddresses = new[] { "10.0.0.1", "::1" } };
		// The strings are parsed into AddressList, so "::1" becomes the IPv6 loopback.
		Assert.Equal(new[] { IPAddress.Parse("10.0.0.1"), IPAddress.IPv6Loopback }, server.AddressList);
		server.IPAddresses = null;
		Assert.Empty(server.AddressList);
		// A string that cannot be parsed makes the setter throw FormatException.
		Assert.Throws<FormatException>(() => server.IPAddresses = new[] { "not an address" });
	}
}
