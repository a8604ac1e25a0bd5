/*
 * Imports memory copy and fill routines from ntdll.dll for raw buffer work; callers must keep
 * count within both buffers.
 */
using System;

namespace Velnefen
{
	internal class Win32
	{
        [System.Runtime.InteropServices.DllImport("ntdll.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern IntPtr memcpy(IntPtr dst, IntPtr src, int count);
        [System.Runtime.InteropServices.DllImport("ntdll.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public unsafe static extern byte* memcpy(byte* dst, byte* src, int count);
        /// <summary>
        /// memset writes the low byte of filler into count bytes starting at dst.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ntdll.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public unsafe static extern IntPtr memset(IntPtr dst, Int32 filler, Int32 count);
	}
}
