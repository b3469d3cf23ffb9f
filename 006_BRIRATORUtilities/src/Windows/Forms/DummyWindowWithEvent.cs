using System;
using System.Windows.Forms;

namespace BRIRATOR.Utilities.Windows.Forms
{
	/// <summary>
	/// Creates a window handle with default parameters, so messages can be received without a
	/// visible form.
	/// </summary>
	public class DummyWindowWithEvent : NativeWindowWithEvent, System.IDisposable
	{
		public DummyWindowWithEvent()
		{
			CreateParams cp = new CreateParams();
			cp.Caption = string.Empty; // Mono's X11 driver cannot title a window with a null caption
			CreateHandle( cp );
		}

		/// <summary>
		/// Safe to call more than once: the handle is only destroyed while it is nonzero.
		/// </summary>
		public void Dispose()
		{
			if ( Handle != (IntPtr)0 )
				DestroyHandle();
		}
	}
}
