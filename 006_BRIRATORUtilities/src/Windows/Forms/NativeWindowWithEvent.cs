using System.Windows.Forms;

namespace BRIRATOR.Utilities.Windows.Forms
{
	/// <summary>
	/// This class adds an event firing whenever the wndproc is called - mind you all message recieving is done in wndproc - hence the event is a replacement that can be subscribed easily to.
	/// I made this to be able to easily listen for messages in client code.
	/// </summary>
	public class NativeWindowWithEvent : NativeWindow
	{
		public event MessageEventHandler ProcessMessage;

		/// <summary>
		/// Subscribers see each message first and can set the handled flag to keep it from the
		/// default processing.
		/// </summary>
		protected override void WndProc( ref Message m )
		{
			if ( ProcessMessage != null )
			{
				bool bHandled = false;
				ProcessMessage( this, ref m, ref bHandled );

				if ( !bHandled )
					base.WndProc( ref m );
			}
			else
				base.WndProc( ref m );
		}
	}
}
