/*
 * Finds an unused loopback TCP port, and checks whether anything accepts connections on a given
 * port.
 */
using System.Net;
using System.Net.Sockets;

// Loopback ports for the servers the tests start.
public static class Ports
{
	public static int FreePort()
	{
		// Port 0 lets the system choose a free port, and stopping the listener at once leaves that
		// port for the caller to bind.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	public static bool Listening(int port)
	{
		// A successful connection means something is listening; a refused one raises
		// SocketException.
		try { using (new TcpClient("127.0.0.1", port)) return true; }
		catch (SocketException) { return false; }
	}
}
