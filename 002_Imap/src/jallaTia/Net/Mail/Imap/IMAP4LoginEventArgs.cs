using System;

namespace jallaTia.Net.Mail.Imap
{
	/// <summary>
	/// Client event args that are passed when a client wants to login.
	/// </summary>
	public class IMAP4LoginEventArgs : EventArgs
	{
		/// <summary>
		/// Constructor. Login was successful.
		/// </summary>
		public IMAP4LoginEventArgs()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="loginSuccessful">Indicate of login failed or succeeded</param>
		public IMAP4LoginEventArgs(bool loginSuccessful)
		{
			m_bLoginSuccessful = loginSuccessful;
		}

		/// <summary>
		/// Determines if the login was successful.
		/// </summary> 
		public bool LoginWasSuccessful
		{
			get { return m_bLoginSuccessful; }
		}

		/// <summary> 
		/// Success implementation 
		/// </summary> 
		private bool m_bLoginSuccessful;
	}
}
