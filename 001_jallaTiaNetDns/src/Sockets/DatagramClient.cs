using System.Net.Sockets;

namespace jallaTia.Net.Dns.Sockets
{
	/// <summary>
	/// The udp client the resolver queries through.
	/// </summary>
	internal class DatagramClient : UdpClient
	{
	}

	/// <summary>
	/// The tcp client the resolver queries through.
	/// </summary>
	internal class SocketClient : TcpClient
	{
	}
}
