using System;
using System.Collections;
using System.Net;
using System.Net.NetworkInformation;

namespace jallaTia.Net.Dns
{
	/// <summary>
	/// A dns server given as host and port.
	/// </summary>
	public struct HostEndpoint
	{
		public string Host;
		public int Port;

		public HostEndpoint(string host, int port)
		{
			this.Host = host;
			this.Port = port;
		}
	}

	/// <summary>
	/// Reads the dns servers of this computer and parses server addresses.
	/// </summary>
	public sealed class SystemDns
	{
		private SystemDns() {}

		/// <summary>
		/// Returns the addresses of the dns servers the network interfaces of this computer use
		/// </summary>
		public static string[] GetSystemDnsServers()
		{
			ArrayList servers = new ArrayList();

			foreach(NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
			{
				if(adapter.OperationalStatus == OperationalStatus.Down)
				{
					continue;
				}

				foreach(IPAddress address in adapter.GetIPProperties().DnsAddresses)
				{
					string server = address.ToString();

					if(!servers.Contains(server))
					{
						servers.Add(server);
					}
				}
			}

			return (string[])servers.ToArray(typeof(string));
		}

		/// <summary>
		/// Splits "host", "host:port", "[ipv6]" or "[ipv6]:port"; a bare ipv6 address keeps the default port
		/// </summary>
		public static HostEndpoint ParseHostAndPort(string value, int defaultPort)
		{
			string host = value.Trim();
			int port = defaultPort;
			int colon = host.LastIndexOf(':');

			if(host.StartsWith("["))
			{
				int end = host.IndexOf(']');

				if(end > 0 && colon > end)
				{
					port = int.Parse(host.Substring(colon + 1));
				}

				host = host.Substring(1, (end > 0 ? end : host.Length) - 1);
			}
			else if(colon > 0 && colon == host.IndexOf(':'))
			{
				port = int.Parse(host.Substring(colon + 1));
				host = host.Substring(0, colon);
			}

			return new HostEndpoint(host, port);
		}

		/// <summary>
		/// Returns the ip address the text holds, or null when it is a host name
		/// </summary>
		public static IPAddress TryParseAddress(string value)
		{
			IPAddress address;

			if(IPAddress.TryParse(value, out address))
			{
				return address;
			}

			return null;
		}
	}
}
