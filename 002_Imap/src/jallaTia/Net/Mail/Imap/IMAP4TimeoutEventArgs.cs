using System;

namespace jallaTia.Net.Mail.Imap
{
	/// <summary>
	/// IMAP4 client event args indicating a server timeout condition
	/// </summary>
	public class IMAP4TimeoutEventArgs : EventArgs
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public IMAP4TimeoutEventArgs()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="waitForServer">Indicates if Client should wait for response after a timeout condition</param>
		public IMAP4TimeoutEventArgs(bool waitForServer)
		{
			m_bWaitForServer = waitForServer;
		}

		/// <summary>
		/// Indicates if Client should wait for response after a timeout condition
		/// </summary>
		public bool WaitForServer
		{
			get { return m_bWaitForServer; }
			set { m_bWaitForServer = value; }
		}

		/// <summary>
		/// Wait for Serever implementation
		/// </summary>
		private bool m_bWaitForServer;
	}
}
