using System;

namespace jallaTia.Net.Mail.Imap
{
	/// <summary>
	/// Client event args that are passed when a authentication mechanism is to be selected
	/// </summary>
	public class IMAP4SelectAuthMechanismEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="IMAP4SelectAuthMechanismEventArgs"/> class.
		/// </summary>
		/// <param name="supportedMechanisms">The supported mechanisms.</param>
		/// <param name="selectedMechanism">The selected mechanism.</param>
		public IMAP4SelectAuthMechanismEventArgs(IMAP4AuthenticationMode supportedMechanisms,
			IMAP4AuthenticationMode selectedMechanism)
		{
			this.supportedMechanisms = supportedMechanisms;
			this.selectedMechanism = selectedMechanism;
		}

		/// <summary>
		/// Gets the supported mechanisms.
		/// </summary>
		/// <value>The supported mechanisms.</value>
		public IMAP4AuthenticationMode SupportedMechanisms
		{
			get { return supportedMechanisms; }
		}

		/// <summary>
		/// Gets or sets the selected mechanism.
		/// </summary>
		/// <value>The selected mechanism.</value>
		public IMAP4AuthenticationMode SelectedMechanism
		{
			get { return selectedMechanism; }
			set { selectedMechanism = value; }
		}

		/// <summary>
		/// Supported mechanisms
		/// </summary>
		internal IMAP4AuthenticationMode supportedMechanisms;

		/// <summary>
		/// Selected mechanism
		/// </summary>
		internal IMAP4AuthenticationMode selectedMechanism;
	}
}
