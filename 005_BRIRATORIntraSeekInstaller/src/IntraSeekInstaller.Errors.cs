/*
 * Turns a Win32 error code into the system's message text, and throws when FormatMessage returns
 * no characters.
 */
using System;

namespace BRIRATOR.IntraSeek.Installer
{
	public partial class IntraSeekInstaller
	{
    /// <summary>
    /// The system's text for a Win32 error code, through FormatMessage.
    /// </summary>
    private static unsafe string GetErrorMessage(int errorCode)
    {
      const int FORMAT_MESSAGE_ALLOCATE_BUFFER = 0x00000100;
      const int FORMAT_MESSAGE_IGNORE_INSERTS = 0x00000200;
      const int FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;

      string message = string.Empty;
      IntPtr source = IntPtr.Zero;
      IntPtr arguments = IntPtr.Zero;
      // FROM_SYSTEM takes the text from the system's message table, and IGNORE_INSERTS leaves any
      // %1-style placeholders unfilled.
      int length = FormatMessage(FORMAT_MESSAGE_ALLOCATE_BUFFER | FORMAT_MESSAGE_FROM_SYSTEM | FORMAT_MESSAGE_IGNORE_INSERTS,
        ref source, errorCode, 0, ref message, 255, &arguments);
      if (length == 0)
        throw new Exception(string.Format("Failed to format message for error code {0}.", errorCode));
      return message;
    }
	}
}
