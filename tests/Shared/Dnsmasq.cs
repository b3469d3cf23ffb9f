/*
 * Runs dnsmasq in the foreground on a free loopback port, answering only from records given on its
 * command line, and kills it on Dispose. Tests reach it through Server, an address-and-port
 * string.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

// Starts Debian's dnsmasq on a free loopback port with the test zone example.test, and stops it.
public sealed class Dnsmasq : IDisposable
{
	public readonly int Port;
	public string Server { get { return "127.0.0.1:" + Port; } }
	private readonly Process process;

	public Dnsmasq()
	{
		Port = Ports.FreePort();
		// --no-resolv, --no-hosts and an empty conf file limit answers to the records listed here,
		// and --local-ttl=60 gives those records a 60-second TTL.
		process = Process.Start(new ProcessStartInfo("dnsmasq",
			"--no-daemon --bind-interfaces --listen-address=127.0.0.1 --port=" + Port +
			" --no-resolv --no-hosts --conf-file=/dev/null --pid-file= --user=root --local-ttl=60" +
			" --host-record=mail1.example.test,10.1.1.1 --host-record=mail2.example.test,10.1.1.2" +
			" --host-record=www.example.test,10.2.2.2,fd00::1" +
			" --mx-host=example.test,mail1.example.test,10 --mx-host=example.test,mail2.example.test,20" +
			" --mx-host=example.test,nohost.example.test,30" +
			" --txt-record=example.test,\"v=spf1 -all\" --srv-host=_sip._tcp.example.test,sip.example.test,5060,1,5" +
			" --cname=alias.example.test,www.example.test --dns-rr=odd.example.test,99,0A0B0C --dns-rr=isdn.example.test,20,083135353530313030")
			{ UseShellExecute = false, RedirectStandardError = true });
		// Polls up to 50 times, 100 ms apart, about five seconds in all, until dnsmasq accepts TCP
		// connections. If it never does, the constructor returns anyway and the tests fail on
		// their queries.
		for (int i = 0; i < 50 && !Ports.Listening(Port); i++)
			Thread.Sleep(100);
	}

	public void Dispose()
	{
		// Waiting after Kill makes sure the process is gone before the fixture counts as disposed.
		if (!process.HasExited) process.Kill();
		process.WaitForExit();
	}
}
