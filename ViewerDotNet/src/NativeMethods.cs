/*
 * Declares the Win32 MSG layout and the PeekMessage import, which Program's idle render loop polls
 * to see whether window messages are waiting.
 */
using System;
using System.Drawing;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;

namespace ViewerDotNet
{
	// Declaration
	class NativeMethods
	{

		// The CharSet must match the CharSet of the corresponding PInvoke signature
		[StructLayout(LayoutKind.Sequential)]
		public struct Message
		{
			public IntPtr hWnd;
			public IntPtr msg;
			public IntPtr wParam;
			public IntPtr lParam;
			public uint time;
			public Point p;
		}

		/// <summary>
		/// Skips the runtime security check on each call; AppStillIdle calls this in a tight loop.
		/// </summary>
		[SuppressUnmanagedCodeSecurityAttribute]
		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern bool PeekMessage(out Message msg, IntPtr hWnd, uint messageFilterMin, uint messageFilterMax, uint flags);
	}
}
