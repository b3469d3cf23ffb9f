/*
 * Declares P/Invoke entry points into kernel32.dll for global atoms, global memory locking,
 * reading ids from thread and process handles, and starting a process, plus the two structs
 * CreateProcess reads and fills.
 */
using System;
using System.Runtime.InteropServices;

namespace BRIRATOR.Utilities.Windows.Win32Api
{
	/// <summary>
	/// This is a C# wrapper for the Kernel32 dll
	/// </summary>
	public class Kernel32
	{
		/// <summary>
		/// An atom added here lives until GlobalDeleteAtom is called once for each GlobalAddAtom of
		/// the same name.
		/// </summary>
		[DllImport( "kernel32.dll" )]
		public static extern int GlobalAddAtom(string name);
		
		[DllImport( "kernel32.dll" )]
		public static extern int GlobalDeleteAtom(int atom);

		/// <summary>
		/// Each GlobalLock needs a matching GlobalUnlock before the memory handle is freed.
		/// </summary>
		[DllImport("kernel32.dll")]
		public static extern IntPtr GlobalLock(IntPtr hMem);

		[DllImport("kernel32.dll")]
		public static extern bool GlobalUnlock(IntPtr hMem);

		[DllImport( "kernel32.dll" )]
		public static extern int GetThreadId( IntPtr thread );

		[DllImport( "kernel32.dll" )]
		public static extern int GetProcessId( IntPtr process );

		/// <summary>
		/// CreateProcess fills this; hProcess and hThread are open handles the caller must close.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct PROCESS_INFORMATION
		{
			public IntPtr hProcess;
			public IntPtr hThread;
			public int dwProcessId;
			public int dwThreadId;
		}

		/// <summary>
		/// Set cb to the marshalled size of this struct before passing it.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct STARTUPINFO
		{
			public int cb;
			public string lpReserved;
			public string lpDesktop;
			public string lpTitle;
			public int dwX;
			public int dwY;
			public int dwXSize;
			public int dwYSize;
			public int dwXCountChars;
			public int dwYCountChars;
			public int dwFillAttribute;
			public int dwFlags;
			public short wShowWindow;
			public short cbReserved2;
			public IntPtr lpReserved2;
			public IntPtr hStdInput;
			public IntPtr hStdOutput;
			public IntPtr hStdError;
		}

		[DllImport( "kernel32.dll" )]
		public static extern bool CreateProcess(
			string lpApplicationName,
			string lpCommandLine,
			IntPtr lpProcessAttributes,
			IntPtr lpThreadAttributes,
			bool bInheritHandles,
			int dwCreationFlags,
			IntPtr lpEnvironment,
			string lpCurrentDirectory,
			ref STARTUPINFO lpStartupInfo,
			ref PROCESS_INFORMATION lpProcessInformation );

	}
}
