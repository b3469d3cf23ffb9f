/*
 * Declares P/Invoke entry points into user32.dll for desktops and their windows, window text,
 * user-object information and system-wide hot keys.
 */
using System;
using System.Runtime.InteropServices;

namespace BRIRATOR.Utilities.Windows.Win32Api
{
	/// <summary>
	/// This is a C# wrapper for the User32 dll
	/// </summary>
	public class User32
	{
		/// <summary>
		/// Return true from either callback to keep the enumeration going; false stops it.
		/// </summary>
		public delegate bool EnumDesktopProc( string lpszDesktop, IntPtr lParam );

		public delegate bool EnumDesktopWindowsProc( IntPtr desktopHandle, IntPtr lParam );

		/// <summary>
		/// The access masks are declared as uint, the 32 bit ACCESS_MASK of the native functions.
		/// </summary>
		[DllImport( "user32.dll" )]
		public static extern IntPtr CreateDesktop( string lpszDesktop, IntPtr lpszDevice, IntPtr pDevmode, int dwFlags, uint dwDesiredAccess, IntPtr lpsa );

		[DllImport( "user32.dll" )]
		public static extern bool CloseDesktop( IntPtr hDesktop );

		[DllImport( "user32.dll" )]
		public static extern IntPtr OpenDesktop( string lpszDesktop, int dwFlags, bool fInherit, uint dwDesiredAccess );

		[DllImport( "user32.dll" )]
		public static extern IntPtr OpenInputDesktop( int dwFlags, bool fInherit, uint dwDesiredAccess );

		[DllImport( "user32.dll" )]
		public static extern bool SwitchDesktop( IntPtr hDesktop );

		[DllImport( "user32.dll" )]
		public static extern bool EnumDesktops( IntPtr hwinsta, EnumDesktopProc lpEnumFunc, IntPtr lParam );

		[DllImport( "user32.dll" )]
		public static extern IntPtr GetProcessWindowStation();

		[DllImport( "user32.dll" )]
		public static extern bool EnumDesktopWindows( IntPtr hDesktop, EnumDesktopWindowsProc lpfn, IntPtr lParam );

		[DllImport( "user32.dll" )]
		public static extern bool SetThreadDesktop( IntPtr hDesktop );

		[DllImport( "user32.dll" )]
		public static extern IntPtr GetThreadDesktop( int dwThreadId );

		/// <summary>
		/// Called with nLength zero, the needed size comes back in lpnLengthNeeded, so pvInfo can
		/// be allocated for a second call.
		/// </summary>
		[DllImport( "user32.dll" )]
		public static extern bool GetUserObjectInformation( IntPtr hObj,	int nIndex,	IntPtr pvInfo, int nLength,	ref int lpnLengthNeeded );

		/// <summary>
		/// lpString must point to unmanaged memory holding nMaxCount characters; the return value
		/// is the count copied.
		/// </summary>
		[DllImport( "user32.dll" )]
		public static extern int GetWindowText( IntPtr hWnd, IntPtr lpString, int nMaxCount );

		/// <summary>
		/// Presses of the combination post WM_HOTKEY with this id to hWnd until UnregisterHotKey is
		/// called with the same pair.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern bool RegisterHotKey(IntPtr hWnd,int id,uint fsModifiers,int vk);

		[DllImport("user32.dll")]
		public static extern bool UnregisterHotKey(IntPtr hWnd,int id);
	}
}
