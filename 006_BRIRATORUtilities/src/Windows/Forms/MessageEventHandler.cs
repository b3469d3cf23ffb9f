using System.Windows.Forms;

namespace BRIRATOR.Utilities.Windows.Forms
{
	/// <summary>
	/// Receives a window message; setting handled keeps it from the default processing.
	/// </summary>
	public delegate void MessageEventHandler(object sender, ref Message m, ref bool handled);
}
